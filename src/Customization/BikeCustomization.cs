using Fenrivel.BikePlayer;
using Fenrivel.Factory;

namespace Fenrivel.Customization
{
	/// <summary>
	/// The bike model; its frame's part id keys the bike's level and upgrade table.
	/// </summary>
	public class BikeCustomization : BaseCustomization
	{
		public BikeCustomization() : base(new CustomSerializeInfo(null, EModelType.BIKE))
		{
		}

		/// <summary>
		/// Null while no frame is worn.
		/// </summary>
		public string GetBikeLevelKey()
		{
			PartCustomElement frame = GetElement(EPart.BIKE_FRAME);
			return frame != null ? frame.m_partId : null;
		}

		public ObjectUpgradeInfo[] GetObjectUpgradeInfoList()
		{
			return ApplicationFactory.GetCustomizeAssetCollection().GetObjectUpgradeInfoListByFrame(GetBikeLevelKey());
		}
	}
}
