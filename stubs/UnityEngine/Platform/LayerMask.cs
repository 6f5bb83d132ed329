// Stand-in for the Unity engine's LayerMask (not the real engine): a bit mask of layers, with a fixed table of layer names.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Layer bit mask. Layer names: Unity's built-in ones (Default 0, TransparentFX 1,
	/// Ignore Raycast 2, Water 4, UI 5) and the game's layers from 8 on, in the order the game's
	/// code first names them; the host can add more with Engine.SetLayerName.
	/// </summary>
	public struct LayerMask
	{
		private int m_Mask;

		private static readonly string[] s_DefaultNames = new string[32];

		private static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_DefaultNames[0] = "Default";
			s_DefaultNames[1] = "TransparentFX";
			s_DefaultNames[2] = "Ignore Raycast";
			s_DefaultNames[4] = "Water";
			s_DefaultNames[5] = "UI";
			string[] game = new string[]
			{
				"PlayerGround",
				"NoPassObstacle",
				"PlayerObstacle",
				"TriggerEvent",
				"InvincibleHelper",
				"DummyPlayerCollsion",
				"InactiveInvincibleHelper",
				"Item",
				"AoE",
				"HUDPopup",
				"PlayerCollider",
				"WheelMeshCollider"
			};
			for (int i = 0; i < game.Length; i++)
			{
				s_DefaultNames[8 + i] = game[i];
			}
			ResetNames();
		}

		internal static void ResetNames()
		{
			System.Array.Copy(s_DefaultNames, s_Names, 32);
		}

		internal static void SetName(int layer, string name)
		{
			if (layer >= 0 && layer < 32)
			{
				s_Names[layer] = name;
			}
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
			{
				if (s_Names[i] != null && s_Names[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32)
			{
				return "";
			}
			return s_Names[layer] ?? "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames != null)
			{
				foreach (string n in layerNames)
				{
					int layer = NameToLayer(n);
					if (layer != -1)
					{
						mask |= 1 << layer;
					}
				}
			}
			return mask;
		}
	}
}
