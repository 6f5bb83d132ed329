using Fenrivel.Factory;

namespace Fenrivel.Customization
{
	/// <summary>
	/// The rider model; a gender change swaps each worn look for the same part's look of the other
	/// gender.
	/// </summary>
	public class CharacterCustomization : BaseCustomization
	{
		public CharacterCustomization() : base(new CharacterSerializeInfo(null, EModelType.MALE))
		{
		}

		public EModelGender m_currentGender
		{
			get { return (EModelGender)m_currentModelType; }
		}

		public void ChangeGender(EModelGender gender)
		{
			((CharacterSerializeInfo)_look).ChangeGender(gender, ApplicationFactory.GetCustomizeAssetCollection());
		}
	}
}
