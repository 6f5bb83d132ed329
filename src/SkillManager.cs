/*
 * Holds the upgrade level of five skills and the list of purchased tricks. Awake loads them from
 * skills.json in the persistent data folder and OnDestroy writes them back. Start gives ESL_0 to
 * any level the file did not supply. Each Get...SkillInfo method turns the current level into
 * gameplay numbers through cumulative thresholds, where a later threshold overrides values set by
 * an earlier one. Every level property returns its inspector debug field instead of the stored
 * level whenever that field is not ESL_INVALID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using Fenrivel;

namespace Fenrivel
{
	public class SkillManager : MonoBehaviour, ISkillManager
	{
		public SkillManager() {}

		/// <summary>
		/// GetSkillLevel returns ESL_0, and UpgradeSkill does nothing, for EST_INVALID or any
		/// unlisted value.
		/// </summary>
		public enum ESkillTypes
		{
			EST_INVALID = 0,

			EST_TRICK,
			EST_COIN,
			EST_INVINCIBLE,
			EST_MAGNET,
            EST_FAST_FORWARD
		}

		/// <summary>
		/// ESL_INVALID (0) means not set, so each named level is one above its number: ESL_0 is 1
		/// and ESL_5 is 6. The save file holds these raw values.
		/// </summary>
		public enum ESkillLevel
		{
			ESL_INVALID = 0,

			ESL_0,
			ESL_1,
			ESL_2,
			ESL_3,
			ESL_4,
			ESL_5
		}

		/// <summary>
		/// While not ESL_INVALID this replaces the stored trick level for every read, including the
		/// value Serialize writes and the value UpgradeSkill increments. The other four debug
		/// fields work the same way.
		/// </summary>
		public ESkillLevel m_debugTrickSkillLevel;
		private ESkillLevel _trickSkillLevel;
		public ESkillLevel m_trickSkillLevel
		{
			get { return ((m_debugTrickSkillLevel != ESkillLevel.ESL_INVALID) ? m_debugTrickSkillLevel : _trickSkillLevel); }
			private set { _trickSkillLevel = value; }
		}

		public ESkillLevel m_debugCoinSkillLevel;
		private ESkillLevel _coinSkillLevel;
		public ESkillLevel m_coinSkillLevel
		{
			get { return ((m_debugCoinSkillLevel != ESkillLevel.ESL_INVALID) ? m_debugCoinSkillLevel : _coinSkillLevel); }
			private set { _coinSkillLevel = value; }
		}

		public ESkillLevel m_debugMagnetSkillLevel;
		private ESkillLevel _magnetSkillLevel;
		public ESkillLevel m_magnetSkillLevel
		{
			get { return ((m_debugMagnetSkillLevel != ESkillLevel.ESL_INVALID) ? m_debugMagnetSkillLevel : _magnetSkillLevel); }
			private set { _magnetSkillLevel = value; }
		}

		public ESkillLevel m_debugInvincibleSkillLevel;
		private ESkillLevel _invincibleSkillLevel;
		public ESkillLevel m_invincibleSkillLevel
		{
			get { return ((m_debugInvincibleSkillLevel != ESkillLevel.ESL_INVALID) ? m_debugInvincibleSkillLevel : _invincibleSkillLevel); }
			private set { _invincibleSkillLevel = value; }
		}

        public ESkillLevel m_debugFastForwardSkillLevel;
        private ESkillLevel _fastForwardSkillLevel;
        public ESkillLevel m_fastForwardSkillLevel
        {
            get { return ((m_debugFastForwardSkillLevel != ESkillLevel.ESL_INVALID) ? m_debugFastForwardSkillLevel : _fastForwardSkillLevel); }
            private set { _fastForwardSkillLevel = value; }
        }

		public ESkillLevel GetSkillLevel( ESkillTypes skillType )
		{
			ESkillLevel skillLevel = ESkillLevel.ESL_0;
			switch( skillType )
			{
			case SkillManager.ESkillTypes.EST_COIN:
				skillLevel = m_coinSkillLevel;
				break;
				
			case SkillManager.ESkillTypes.EST_INVINCIBLE:
				skillLevel = m_invincibleSkillLevel;
				break;
				
			case SkillManager.ESkillTypes.EST_MAGNET:
				skillLevel = m_magnetSkillLevel;
				break;
				
			case SkillManager.ESkillTypes.EST_TRICK:
				skillLevel = m_trickSkillLevel;
                break;

            case SkillManager.ESkillTypes.EST_FAST_FORWARD:
                skillLevel = m_fastForwardSkillLevel;
                break;

			default:
				break;
			}
			return skillLevel;
		}

        private List<Trick.ETrick> _freeTricks;
        private List<Trick.ETrick> _trickPurchasedList;

		/// <summary>
		/// Casts every asset under Resources/IAPItems/Tricks to IAPTrick and reads its prices, so
		/// the folder must hold only IAPTrick assets. Tricks with both prices 0 count as owned
		/// through OwnThisTrick.
		/// </summary>
		private void Awake()
		{
            _freeTricks = new List<Trick.ETrick>();
            UnityEngine.Object[] tricks = Resources.LoadAll("IAPItems/Tricks");
            foreach (UnityEngine.Object trickObj in tricks)
            {
                ScriptableObject sO = (ScriptableObject)trickObj;
                Fenrivel.HUD.IGP.IAP.IAPTrick trick = sO as Fenrivel.HUD.IGP.IAP.IAPTrick;
                if(trick.m_nutPrice == 0 && trick.m_wrenchPrice == 0)
                {
                    _freeTricks.Add(trick.m_trick);
                }
            }
            // Must exist before Deserialize, which adds the saved purchases to it.
            _trickPurchasedList = new List<Trick.ETrick>();

            Deserialize();
		}

		void Start ()
		{
			// Start runs after Awake, so only levels the save file did not set are defaulted
			// to ESL_0.
			if( _trickSkillLevel == ESkillLevel.ESL_INVALID ) m_trickSkillLevel = ESkillLevel.ESL_0;
			if( _coinSkillLevel == ESkillLevel.ESL_INVALID ) m_coinSkillLevel = ESkillLevel.ESL_0;
			if( _magnetSkillLevel == ESkillLevel.ESL_INVALID ) m_magnetSkillLevel = ESkillLevel.ESL_0;
			if( _invincibleSkillLevel == ESkillLevel.ESL_INVALID ) m_invincibleSkillLevel = ESkillLevel.ESL_0;
            if( _fastForwardSkillLevel == ESkillLevel.ESL_INVALID ) m_fastForwardSkillLevel = ESkillLevel.ESL_0;
		}

		/// <summary>
		/// There is no upper bound: ESL_5 becomes 7, which has no named member. The info methods
		/// compare with &gt;=, so that level acts like ESL_5.
		/// </summary>
		private ESkillLevel IncreaseSkill( ESkillLevel level )
		{
			int levelInt = (int)level;
			levelInt++;
			return (ESkillLevel)levelInt;
		}
		
		/// <summary>
		/// Raises the chosen skill by one step. The trick, invincible, magnet and fast-forward
		/// cases start from the effective level, so a debug override of ESL_3 stores ESL_4. Changes
		/// stay in memory until OnDestroy calls Serialize.
		/// </summary>
		public void UpgradeSkill( ESkillTypes skillType )
		{
			switch(skillType)
			{
			case SkillManager.ESkillTypes.EST_COIN:
				m_coinSkillLevel = this.IncreaseSkill( _coinSkillLevel );
				break;
				
			case SkillManager.ESkillTypes.EST_INVINCIBLE:
				m_invincibleSkillLevel = this.IncreaseSkill( m_invincibleSkillLevel );
				break;
				
			case SkillManager.ESkillTypes.EST_MAGNET:
				m_magnetSkillLevel = this.IncreaseSkill( m_magnetSkillLevel );
				break;
				
			case SkillManager.ESkillTypes.EST_TRICK:
				m_trickSkillLevel = this.IncreaseSkill( m_trickSkillLevel );
				break;

            case SkillManager.ESkillTypes.EST_FAST_FORWARD:
                m_fastForwardSkillLevel = this.IncreaseSkill(m_fastForwardSkillLevel);
                break;

			default:
				break;
			}
		}

		private string GetSavePath()
		{
			// Joins Application.persistentDataPath and skills.json with '/'.
			return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "skills.json";
		}

		/// <summary>
		/// ESL_0 gives 0, ESL_5 gives 5 and ESL_INVALID gives -1.
		/// </summary>
		public static int ConvertSkillLevelToInt( ESkillLevel skillLevel )
		{ 
			return (int)skillLevel - 1;
		}
		
		private void Deserialize()
		{
			string filePath = GetSavePath();
			
			// OpenOrCreate makes an empty file on first run, which leaves every level ESL_INVALID
			// for Start to replace.
			using( FileStream fileStream = new FileStream( filePath, FileMode.OpenOrCreate ) )
			{
				using( StreamReader streamReader = new StreamReader( fileStream ) )
				{
					if( !streamReader.EndOfStream )
					{
						// Only the first line is read; Serialize writes the whole state as one
						// JSON line.
						string dataString = streamReader.ReadLine();
						Dictionary<string, object> oSerializeDictionary = (Dictionary<string, object>)JsonReader.Deserialize( dataString );
						
						if(oSerializeDictionary.ContainsKey("SkillTrick"))
						{
							// Values are cast straight to int, so each must come back from the
							// parser as an int. Missing keys leave the level unchanged.
							int skillLevelInt = (int)oSerializeDictionary[ "SkillTrick" ];
							m_trickSkillLevel = (ESkillLevel)skillLevelInt;
						}

						if(oSerializeDictionary.ContainsKey("SkillCoin"))
						{
							int skillLevelInt = (int)oSerializeDictionary[ "SkillCoin" ];
							m_coinSkillLevel = (ESkillLevel)skillLevelInt;
						}

						if(oSerializeDictionary.ContainsKey("SkillMagnet"))
						{
							int skillLevelInt = (int)oSerializeDictionary[ "SkillMagnet" ];
							m_magnetSkillLevel = (ESkillLevel)skillLevelInt;
						}

						if(oSerializeDictionary.ContainsKey("SkillInvincible"))
						{
							int skillLevelInt = (int)oSerializeDictionary[ "SkillInvincible" ];
							m_invincibleSkillLevel = (ESkillLevel)skillLevelInt;
						}

                        if (oSerializeDictionary.ContainsKey("SkillFastForward"))
                        {
                            int skillLevelInt = (int)oSerializeDictionary["SkillFastForward"];
                            m_fastForwardSkillLevel = (ESkillLevel)skillLevelInt;
                        }

                        if (oSerializeDictionary.ContainsKey("PurchasedTricks"))
                        {
                            // The as cast leaves purchases empty when the parser returns the array
                            // as a type other than int[].
                            int[] purchasedTricksList = oSerializeDictionary["PurchasedTricks"] as int[];
                            if(purchasedTricksList != null)
                            {
                                foreach(int purchasedTrickInt in purchasedTricksList)
                                {
                                    _trickPurchasedList.Add((Trick.ETrick)purchasedTrickInt);
                                }
                            }
                        }
					}
				}
			}
		}

		void OnDestroy()
		{
			// Levels and purchases reach disk only here, when the component is destroyed.
			this.Serialize(); 
		}
		
		private void Serialize()
		{
			string filePath = GetSavePath();
			
			using( FileStream fileStream = new FileStream( filePath, FileMode.OpenOrCreate ) )
			{
				using( StreamWriter streamWriter = new StreamWriter( fileStream ) )
				{
					Dictionary<string, object> oSerializeDictionary = new Dictionary<string, object>();

					// Writes effective levels as raw enum values (ESL_0 as 1), the form
					// Deserialize casts back.
					oSerializeDictionary.Add("SkillTrick", (int)m_trickSkillLevel );
					oSerializeDictionary.Add("SkillCoin", (int)m_coinSkillLevel );
					oSerializeDictionary.Add("SkillMagnet", (int)m_magnetSkillLevel );
					oSerializeDictionary.Add("SkillInvincible", (int)m_invincibleSkillLevel );
                    oSerializeDictionary.Add("SkillFastForward", (int)m_fastForwardSkillLevel);

                    List<int> purchasedTricksList = new List<int>();
                    foreach (Trick.ETrick trick in _trickPurchasedList)
                    {
                        purchasedTricksList.Add((int)trick);
                    }
                    oSerializeDictionary.Add("PurchasedTricks", purchasedTricksList);

					streamWriter.WriteLine( JsonWriter.Serialize(oSerializeDictionary) );
				}
			}
		}

        /// <summary>
        /// Free tricks come from the Resources scan in Awake and are never saved; skills.json holds
        /// only purchases.
        /// </summary>
        public bool OwnThisTrick(Trick.ETrick trick)
        {
            return _freeTricks.Contains(trick) || _trickPurchasedList.Contains(trick);
        }

        public void PurchaseTrick(Trick.ETrick trick)
        {
            // Duplicates are skipped, so buying a trick twice stores it once.
            if (_trickPurchasedList.Contains(trick) == false)
            {
                _trickPurchasedList.Add(trick);
            }
        }

        /// <summary>
        /// Gives 5 seconds below ESL_1, including ESL_INVALID, then 7.5 at ESL_1 and 10 from ESL_2
        /// up.
        /// </summary>
        public void GetFastForwardSkillInfo(out float duration)
        {
            duration = 5f;
            if(m_fastForwardSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 7.5f;
            }
            if(m_fastForwardSkillLevel >= ESkillLevel.ESL_2)
            {
                duration = 10f;
            }
        }

        /// <summary>
        /// Sets three keys of the caller's dictionary and leaves any others as they are. Duration
        /// goes 5, 5.25, 5.5 up to ESL_2 with all weight on ENCT_1. ESL_3 moves all weight to
        /// ENCT_2 and ESL_4 to ENCT_3. ESL_5 also enables the smashed wrench.
        /// </summary>
        public void GetInvincibleSkillInfo(out float duration, out bool enableSmashedWrench, Dictionary<Items.ItemCoin.ENutCoinType,int> smashedCoinsRatio)
        {
            duration = 5f;
            enableSmashedWrench = false;

            smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_3] = 0;
            smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_2] = 0;
            smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_1] = 100;
            if( m_invincibleSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 5.25f;
            }
            if (m_invincibleSkillLevel >= ESkillLevel.ESL_2)
            {
                duration = 5.5f;
            }
            if(m_invincibleSkillLevel >= ESkillLevel.ESL_3)
            {
                smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_3] = 0;
                smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_2] = 100;
                smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_1] = 0;
            }
            if(m_invincibleSkillLevel >= ESkillLevel.ESL_4)
            {
                smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_3] = 100;
                smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_2] = 0;
                smashedCoinsRatio[Items.ItemCoin.ENutCoinType.ENCT_1] = 0;
            }
            if (m_invincibleSkillLevel >= ESkillLevel.ESL_5)
            {
                enableSmashedWrench = true;
            }
        }

        /// <summary>
        /// Trace: ESL_2 gives 5.5 s and x1, ESL_3 gives 5.5 s and x2, ESL_4 gives 6 s and x2, and
        /// ESL_5 gives 6 s and x3.
        /// </summary>
        public void GetMagnetSkillInfo(out float duration, out int coinMultiply)
        {
            duration = 5f;
            coinMultiply = 1;

            if (m_magnetSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 5.25f;
            }
            if (m_magnetSkillLevel >= ESkillLevel.ESL_2)
            {
                duration = 5.5f;
            }
            if(m_magnetSkillLevel >= ESkillLevel.ESL_3)
            {
                coinMultiply = 2;
            }
            if(m_magnetSkillLevel >= ESkillLevel.ESL_4)
            {
                duration = 6f;
            }
            if(m_magnetSkillLevel >= ESkillLevel.ESL_5)
            {
                coinMultiply = 3;
            }
        }

        /// <summary>
        /// ENCT_1 stays 100 at every level while the others rise by 50 per step. ESL_3 gives ENCT_1
        /// 100, ENCT_2 100, ENCT_3 50. Only ESL_5 doubles coinMultiply.
        /// </summary>
        public void GetCoinSkillInfo(out int coinMultiply, Dictionary<Items.ItemCoin.ENutCoinType,int> coinsRatio)
        {
            coinMultiply = 1;

            coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_3] = 0;
            coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_2] = 0;
            coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_1] = 100;

            if (m_coinSkillLevel >= ESkillLevel.ESL_1)
            {
                coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_2] = 50;
            }
            if (m_coinSkillLevel >= ESkillLevel.ESL_2)
            {
                coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_2] = 100;
            }
            if(m_coinSkillLevel >= ESkillLevel.ESL_3)
            {
                coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_3] = 50;
            }
            if(m_coinSkillLevel >= ESkillLevel.ESL_4)
            {
                coinsRatio[Items.ItemCoin.ENutCoinType.ENCT_3] = 100;
            }
            if(m_coinSkillLevel >= ESkillLevel.ESL_5)
            {
                coinMultiply = 2;
            }
        }

        /// <summary>
        /// Values rise on alternate levels: ESL_0 gives 5 s, 0 failures and x1. ESL_1 raises
        /// duration to 7.5 s, ESL_2 allows one failure, ESL_3 raises duration to 10 s, ESL_4 allows
        /// two failures, and ESL_5 doubles the score.
        /// </summary>
        public void GetTrickSkillInfo(out float duration, out int failedTimes, out float scoreMultiply)
        {
            scoreMultiply = 1f;
            duration = 5f;
            failedTimes = 0;

            if (m_trickSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 7.5f;
            }
            if(m_trickSkillLevel >= ESkillLevel.ESL_2)
            {
                failedTimes = 1;
            }
            if(m_trickSkillLevel >= ESkillLevel.ESL_3)
            {
                duration = 10f;
            }
            if(m_trickSkillLevel >= ESkillLevel.ESL_4)
            {
                failedTimes = 2;
            }
            if(m_trickSkillLevel >= ESkillLevel.ESL_5)
            {
                scoreMultiply = 2f;
            }
        }

        public void PrintAllTricks()
        {
            // The instance ID comes first so output from separate SkillManager instances can be
            // told apart.
            print("SkillManager ID = " + this.GetInstanceID());

            foreach (Trick.ETrick trick in _trickPurchasedList)
            {
                print("Purchased = " + trick.ToString());
            }

            foreach (Trick.ETrick trick in _freeTricks)
            {
                print("Free = " + trick.ToString());
            }
        }
	}
}
