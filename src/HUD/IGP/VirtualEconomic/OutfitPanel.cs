/*
 * Fills a scrollable grid with the outfit goods of the current customization tab and turns picks
 * from it into selection events. Initialize sets up the tab manager, builds the grid and
 * subscribes to model and tab changes, and each of those changes rebuilds the grid.
 * OnVirtualGoodPartSelect and OnVirtualGoodSetSelect take a pick, raise a selection event when it
 * passes their checks, and then move the equipped highlight. Each rebuild lists the equipped good
 * first, followed by every other usable good of the tab.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Customization;
using System;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.HUD.IGP.VirtualEconomic.Tab;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class OutfitPanel : MonoBehaviour {
		[SerializeField]
		UIDraggablePanel 	_virtualGoodDragablePanel;
		[SerializeField]
		UIGrid				_virtualGoodGrid;
		[SerializeField]
		VirtualGoodHud		_prefabVirtualGoodHud;
		[SerializeField]
		CustomizationTabManager _customizationTabManager;


		VirtualEconomicManager _virtualEconomicManager;
		/// <summary>
		/// Holds the HUD entries created under the grid; ClearVirtualGoodList destroys these and
		/// UpdateVirtualGoodList highlights them.
		/// </summary>
		List<VirtualGoodHud> 	_listVirtualGoodHud;
		public event Action<EModelType, EPart, VirtualGoodPart> 	me_onOutfitPartSelect;
		public event Action<EModelType, VirtualGoodSetInfo>			me_onOutfitSetSelect;
		public event Action<EModelType, EPart, VirtualGoodPart>		me_onSelectPartTab;
		public event Action<EModelType, VirtualGoodSetInfo>			me_onSelectSetTab;
		CustomizationHUDData _customizationHUDData;
		public EPart m_currentPart {
			get {
				return _customizationTabManager.m_currentPart;
			}
		}
		public TabCustomizeInfo m_currentCustomTab {
			get {
				return _customizationTabManager.m_currentCustomTab;
			}
		}

		/// <summary>
		/// Cleared in Awake and set on the first Initialize, so repeated calls neither rebuild the
		/// list nor subscribe the handlers again.
		/// </summary>
		bool _initialize;
		void Awake() {
			_initialize = false;
		}
		public void Initialize(CustomizationHUDData customizationHUDData,VirtualEconomicManager virtualEconomicManager) {
			if (_initialize == false) {
				_virtualEconomicManager			= virtualEconomicManager;
				_initialize						= true;
				_listVirtualGoodHud				= new List<VirtualGoodHud>();
				_customizationHUDData			= customizationHUDData;
				_customizationTabManager.Initialize(_customizationHUDData.m_currentModelCategory);
				// Builds the grid for whichever tab the tab manager reports after its Initialize,
				// before the change handlers are subscribed.
				ClearAndCreateVirtualGoodList(_virtualEconomicManager, _customizationTabManager.m_currentCustomTab);
				//Init UI for Player and bike
				_customizationHUDData.me_onModelChanged += OnModelChange;
				_customizationTabManager.me_onCustomTabChange += OnOutfitTabChange;

				_customizationTabManager.Initialize(_customizationHUDData.m_currentModelCategory);

			}
		}
		/// <summary>
		/// Call back from VirtualGood tab hud. Indicate a virtual good part is selected by virtual good tab
		/// </summary>
		public void OnVirtualGoodPartSelect(VirtualGoodPart vg) {
			EModelType modelType = _customizationHUDData.m_currentModelType;
			CustomSerializeInfo currentInfo = _customizationHUDData.m_currentSerializeInfo;

			string id;
			// Fires when the part has no stored element key, or when the good's key for this model
			// type differs from the stored one and the good is usable. For example, with B stored,
			// a usable good of key B fires nothing and a usable good of key C fires.
			if (!currentInfo.TryGetElementKey(m_currentPart, out id) || vg.GetElementKey(modelType) != id && vg.m_canUsed) {
				if (me_onOutfitPartSelect != null)
					me_onOutfitPartSelect(modelType, m_currentPart, vg);
			}


			// The highlight moves to the picked good even when no event fired.
			UpdateVirtualGoodList(vg.m_id);
		}
		public void OnVirtualGoodSetSelect(VirtualGoodSetInfo vgsi) {
			EModelCategory modelCategory		= _customizationHUDData.m_currentModelCategory;
			// Fires only when the set is not already in use for this category and the whole set is
			// usable; the highlight moves either way.
			if (!_customizationHUDData.IsUsingCustomizeSet(modelCategory, vgsi.m_setID) && vgsi.m_canUseWholeSet) {
				if (me_onOutfitSetSelect != null) {
					me_onOutfitSetSelect(_customizationHUDData.m_currentModelType, vgsi);
				}
			}
			UpdateVirtualGoodList(vgsi.m_setID);
		}
		/// <summary>
		/// Rebuilds the grid, then tells listeners what is already worn in the new tab. A part tab
		/// passes the good found from the stored element key, and a set tab passes the used set, or
		/// null when none is in use.
		/// </summary>
		void OnOutfitTabChange(TabCustomizeInfo tabInfo) {
			ClearAndCreateVirtualGoodList(_virtualEconomicManager, tabInfo);
			EModelType currentModelType = _customizationHUDData.m_currentModelType;
            
            if (tabInfo.m_isSet == false) {


                if (me_onSelectPartTab != null) {
                    string elementData;
                    CustomSerializeInfo serializeInfo  = _customizationHUDData.m_currentSerializeInfo;
                    serializeInfo.TryGetElementKey(tabInfo.m_part, out elementData);
                    VirtualGoodPart vgp = _virtualEconomicManager.GetVirtualGoodPartByElementID(elementData);
					me_onSelectPartTab(currentModelType, m_currentPart, vgp);
                }
            } else if (tabInfo.m_isSet == true){
                if (me_onSelectSetTab != null)
                {
                    string usedSetID = _customizationHUDData.GetUsedCustomizeSetID(_customizationHUDData.m_currentModelCategory);
                    VirtualGoodSetInfo vgsi = null;
                    if (usedSetID != null) {
                        vgsi = _virtualEconomicManager.m_modelSetGood[usedSetID];
                    } 
                    me_onSelectSetTab(currentModelType, vgsi);
                }
            }
		}

        /// <summary>
        /// Switches the tab manager only when its category differs from the HUD data's, then
        /// rebuilds from m_currentCustomTab, which is read after any switch.
        /// </summary>
        void OnModelChange(EModelType modelType) {
            if (_customizationHUDData.m_currentModelCategory != _customizationTabManager.m_modelCategory) {
                _customizationTabManager.SwitchModelCategory(_customizationHUDData.m_currentModelCategory);
            }
			ClearAndCreateVirtualGoodList(_virtualEconomicManager, m_currentCustomTab);
		}
		void OnDestroy() {
			me_onOutfitPartSelect = null;
		}
		/// <summary>
		/// Each copy is parented under the grid with zero local position and unit scale so that the
		/// grid's Reposition lays it out, and it gets this panel as m_outfitPanel.
		/// </summary>
		VirtualGoodHud CreateVirtualGoodHudPrototype(VirtualGoodHud prefabVirtualGoodHud, Transform gridTransform) {
			VirtualGoodHud newVirtualGoodHud	= Instantiate(prefabVirtualGoodHud) as VirtualGoodHud;
			Transform newTransform				= newVirtualGoodHud.m_cachTransform;
			newTransform.parent					= gridTransform;
			newTransform.localPosition			= Vector3.zero;
			newTransform.localScale				= Vector3.one;
			newVirtualGoodHud.m_outfitPanel		= this;
			return newVirtualGoodHud;

		}
		//Build VirtualGoodHud
		void CreateVirtualGoodHud(VirtualGoodHud prefabVirtualGoodHud, Transform gridTransform, VirtualEconomicManager vm, string goodID, bool isSelect, ref List<VirtualGoodHud> listVirtualGoodHud) {

			EModelType modelType				= _customizationHUDData.m_currentModelType;

			VirtualGoodHud newVirtualGoodHud	= CreateVirtualGoodHudPrototype(prefabVirtualGoodHud, gridTransform);

			// An ID is looked up among sets first, then among single goods. A set shows the icon
			// of its SHIRT part for HUMANOID or its BIKE_FRAME part for BIKE, and an ID found in
			// neither table gets an entry with no good assigned.
			if (vm.m_modelSetGood.ContainsKey(goodID)) {
				VirtualGoodSetInfo vgsi				= vm.m_modelSetGood[goodID];
				newVirtualGoodHud.m_virtualGoodSetInfo	= vgsi;
				Texture2D texture = null;
				if (_customizationHUDData.m_currentModelCategory == EModelCategory.HUMANOID) {
					VirtualGoodPart vgp					= vgsi.GetVirtualGoodPart(EPart.SHIRT);
					texture							= vgp.GetElementIcon(modelType);
				} else if (_customizationHUDData.m_currentModelCategory == EModelCategory.BIKE) {
					VirtualGoodPart vgp					= vgsi.GetVirtualGoodPart(EPart.BIKE_FRAME);
					texture							= vgp.GetElementIcon(modelType);
				}
				newVirtualGoodHud.m_icon.mainTexture = texture;
			} else if (vm.m_allVirtualGood.ContainsKey(goodID)) {
				VirtualGoodPart vgp					= vm.m_allVirtualGood[goodID] as VirtualGoodPart;
				newVirtualGoodHud.m_virtualGoodPart = vgp;
				newVirtualGoodHud.m_icon.mainTexture	= vgp.GetElementIcon(modelType);
			}
			newVirtualGoodHud.m_select				= isSelect;
			newVirtualGoodHud.m_equip				= isSelect;

			listVirtualGoodHud.Add(newVirtualGoodHud);
		}
		/// <summary>
		/// A set ID is usable when its whole set is. A single good is usable only if at least one
		/// usable set contains it, so a good that belongs to no usable set gives false, as does a
		/// null or empty ID.
		/// </summary>
		bool CanWeUseThisGoodID(VirtualEconomicManager vm, string id) {
			if (string.IsNullOrEmpty(id)) {
				return false;
			}
			if (vm.m_modelSetGood.ContainsKey(id)) {
				return vm.m_modelSetGood[id].m_canUseWholeSet;
			} else if (vm.m_allVirtualGood.ContainsKey(id)) {
				foreach(KeyValuePair<string, VirtualGoodSetInfo> pair in vm.m_modelSetGood) {
					VirtualGoodPart vgp = vm.m_allVirtualGood[id] as VirtualGoodPart;
					if (pair.Value.m_canUseWholeSet && pair.Value.ContainThisVirtualGoodPart(vgp)) {
						return true;
					}
				}
			}
			return false;

		}
		/// <summary>
		/// Each entry is detached from the grid before Destroy, because Unity destroys objects only
		/// at the end of the frame, and the Reposition that follows a rebuild would otherwise still
		/// lay out the old children.
		/// </summary>
		void ClearVirtualGoodList() {
			for (int i = 0; i < _listVirtualGoodHud.Count; ++i) {
				_listVirtualGoodHud[i].m_cachTransform.parent = null;
				Destroy(_listVirtualGoodHud[i].gameObject);
			}
			_listVirtualGoodHud.Clear();
		}
		/// <summary>
		/// Highlights and equips only the entries whose m_id equals id and clears the rest; an ID
		/// that matches no entry clears them all.
		/// </summary>
		public void UpdateVirtualGoodList(string id) {
			for (int i = 0; i < _listVirtualGoodHud.Count; ++i) {
				bool isSelect = _listVirtualGoodHud[i].m_id == id;
				_listVirtualGoodHud[i].m_equip = isSelect;
				_listVirtualGoodHud[i].m_select = isSelect;
			}
		}
		void ClearAndCreateVirtualGoodList(VirtualEconomicManager vm, TabCustomizeInfo tabInfo) {
			ClearVirtualGoodList();

			string currentEquippedID					= null;
			List<string> elementList				= null;
			EModelCategory modelCategory			= _customizationHUDData.m_currentModelCategory;
			// A set tab lists the category's available sets, with the used set as the equipped
			// one; a part tab lists the part's available goods, with the good of the stored
			// element key as the equipped one.
			if (tabInfo.m_isSet) {
				currentEquippedID						= _customizationHUDData.GetUsedCustomizeSetID(modelCategory);
				elementList							= _customizationHUDData.m_availableGoodSetInfo[modelCategory];
			} else {
				string dataKey;
				CustomSerializeInfo currentInfo			= _customizationHUDData.m_currentSerializeInfo;
				currentInfo.TryGetElementKey(tabInfo.m_part, out dataKey);
				currentEquippedID							= vm.GetVirtualGoodPartByElementID(dataKey).m_id;
				elementList								= _customizationHUDData.m_availableGoodParts[tabInfo.m_part];
			}
			Transform gridTransform				= _virtualGoodGrid.transform;
			// The equipped good goes first only if it is usable, and the loop below skips its ID
			// so that it never appears twice.
			if (CanWeUseThisGoodID(vm, currentEquippedID)) {
				//First one is always the current used item

				CreateVirtualGoodHud(_prefabVirtualGoodHud, gridTransform, vm, currentEquippedID, true, ref _listVirtualGoodHud);
			}

			//Create virtual good
			for (int i = 0; i < elementList.Count; ++i) {
				if (elementList[i] != currentEquippedID && CanWeUseThisGoodID(vm, elementList[i])) {
					CreateVirtualGoodHud(_prefabVirtualGoodHud, gridTransform, vm, elementList[i], false, ref _listVirtualGoodHud);
				}
			}
			// Once the entries are added, the grid is laid out and the scroll is reset to its
			// start.
			_virtualGoodGrid.Reposition();
            _virtualGoodDragablePanel.SetDragAmount(0, 0, false);
		}

		/// <summary>
		/// Drops every listener of the four selection events.
		/// </summary>
		void Destroy() {
			me_onOutfitPartSelect 	= null;
			me_onSelectPartTab		= null;
			me_onSelectSetTab		= null;
			me_onOutfitSetSelect	= null;
		}
	}
}
