/*
 * Lays out a list of widgets in a centred horizontal row with a fixed gap, in play mode and in the
 * editor. Start, and gap edits seen by OnValidate, trigger a layout. Update also re-runs the
 * layout whenever IsWidgetChanged finds a widget's bounds or active state differing from the
 * snapshot in _widgetLocalBounds. UpdatePivot refreshes that snapshot after each layout.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    [ExecuteInEditMode]
    public partial class WidgetGroupPivot : MonoBehaviour
    {
        [SerializeField]
        EWidgetGroupPivot _position;
        [SerializeField]
        UIWidget[] _widgets;
        [SerializeField]
        float _gap = 10f;
        [SerializeField]
        bool _hideInactive;
        /// <summary>
        /// Per-widget bounds snapshot, index-aligned with _widgets, which IsWidgetChanged compares
        /// against.
        /// </summary>
        Bounds[] _widgetLocalBounds;
        float _previousGap = 10f;

        void OnValidate()
        {
            // Only a changed gap triggers a layout here.
            if (_previousGap != _gap)
            {
                _previousGap = _gap;
                UpdatePivot();
            }
        }

		void Start()
        {
            UpdatePivot();
        }

        void UpdateWidgetBounds()
        {
            // The snapshot is rebuilt only when the array is missing or the widget count changed;
            // otherwise the existing entries are kept as they are.
            if (_widgetLocalBounds == null || _widgetLocalBounds.Length != _widgets.Length)
            {
                _widgetLocalBounds = new Bounds[_widgets.Length];
                for (int i = 0; i < _widgets.Length; i++)
                {
                    if (_widgets[i] != null)
                    {
                        // Without _hideInactive every widget is recorded with its active bound,
                        // whatever its state.
                        if (!_hideInactive || (_widgets[i].enabled && _widgets[i].gameObject.activeInHierarchy))
                        {
                            GetActiveWidgetBound(_widgets[i], out _widgetLocalBounds[i]);
                        }
                        else
                        {
                            GetInactiveWidgetBound(_widgets[i], out _widgetLocalBounds[i]);
                        }
                    }
                }
            }
        }

        bool IsWidgetChanged()
        {
            if(_widgetLocalBounds == null || _widgetLocalBounds.Length != _widgets.Length)
            {
                return true;
            }

            for(int i = 0; i < _widgets.Length; i++)
            {
                if (_widgets[i] != null)
                {
                    bool isActive = _widgets[i].enabled && _widgets[i].gameObject.activeInHierarchy;
                    Bounds tempActiveBound;
                    GetActiveWidgetBound(_widgets[i], out tempActiveBound);
                    Bounds tempInactiveBound;
                    GetInactiveWidgetBound(_widgets[i], out tempInactiveBound);
                    // Compares against the bound that matches the widget's current state, so
                    // switching a widget on or off also counts as a change.
                    if ( (isActive && _widgetLocalBounds[i] != tempActiveBound) || 
                        (!isActive && _widgetLocalBounds[i] != tempInactiveBound))
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        void Round(ref Vector3 vec)
        {
            vec.x = Mathf.Round(vec.x);
            vec.y = Mathf.Round(vec.y);
            vec.z = Mathf.Round(vec.z);
        }

        void UpdatePivot()
        {
            if (_widgets != null && _widgets.Length > 0)
            {

                if (_position == EWidgetGroupPivot.CENTER_HORIZON)
                {
                    int activeCount = 0;
                    float sumWidth = 0;
                    for (int i = 0; i < _widgets.Length; i++)
                    {
                        // A null entry aborts the whole layout, including the bounds snapshot at
                        // the end.
                        if (_widgets[i] == null)
                        {
                            return;
                        }
                        if (_hideInactive && (!_widgets[i].enabled || !_widgets[i].gameObject.activeInHierarchy))
                        {
                            continue;
                        }
                        activeCount++;
                        sumWidth += _widgets[i].cachedTransform.localScale.x * _widgets[i].relativeSize.x;
                    }
                    // Adds one gap between each pair of counted widgets. Example: widths 100 and
                    // 60 with gap 10 give 170, so the row starts at -85.
                    sumWidth += _gap * (activeCount -1);

                    float xPos = -0.5f * sumWidth;

                    for (int i = 0; i < _widgets.Length; i++)
                    {
                        if (_hideInactive && (!_widgets[i].enabled || !_widgets[i].gameObject.activeInHierarchy))
                        {
                            continue;
                        }
                        float width = _widgets[i].cachedTransform.localScale.x * _widgets[i].relativeSize.x;
                        // Places each widget by its centre: the 100-wide one at -85+50=-35, then
                        // xPos moves to 25 and the 60-wide one sits at 55; y is forced to 0 and z
                        // is kept.
                        Vector3 pos = new Vector3(xPos + width * 0.5f, 0, _widgets[i].cachedTransform.localPosition.z);
                        Round(ref pos);
                        _widgets[i].cachedTransform.localPosition = pos;
                        xPos += width + _gap;
                    }
                }

                // Runs for every _position value, though only CENTER_HORIZON moves anything.
                UpdateWidgetBounds();
            }


        }

		void Update()
		{
			if (IsWidgetChanged())
			{
				UpdatePivot ();
			}
		}
	}
}
