/*
 * Holds one model's look: the look id worn on each part and the colour set on each part's masks.
 * It converts that look to and from a plain tree of string-keyed dictionaries, strings and int
 * arrays. BaseCustomization writes into it through SetElementKey and SetColor. It copies a saved
 * look by passing WriteJsonDict's result straight into ReadJsonDict, which replaces everything.
 * Enum values are stored as their names, so renaming a member of EPart, EColorMask or EModelType
 * stops older looks from being read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Customization
{
	/// <summary>
	/// One model's look as saved in the profile: the look id worn on each part and the colour of
	/// each part's masks. JSON: {"ModelType": "MALE", "Elements": {"HEAD": id},
	/// "Colors": {"HEAD": {"RED": [r, g, b, a]}}}.
	/// </summary>
	public class CustomSerializeInfo
	{
		/// <summary>
		/// Changed after construction only by ReadJsonDict, and only when the JSON has a
		/// "ModelType" key.
		/// </summary>
		protected EModelType _modelType;
		protected Dictionary<EPart, string> _elementDict = new Dictionary<EPart, string>();
		/// <summary>
		/// A part gets an inner dictionary on its first SetColor, so a part with no colours has no
		/// entry here.
		/// </summary>
		protected Dictionary<EPart, Dictionary<EColorMask, Color32>> _colorDict = new Dictionary<EPart, Dictionary<EColorMask, Color32>>();

		public CustomSerializeInfo(string character, EModelType modelType)
		{
			_modelType = modelType;
		}

		public EModelType m_modelType
		{
			get { return _modelType; }
		}

		public Dictionary<EPart, string> m_elementDict
		{
			get { return _elementDict; }
		}

		public Dictionary<EPart, Dictionary<EColorMask, Color32>> m_colorDict
		{
			get { return _colorDict; }
		}

		public void SetElementKey(EPart part, string elementKey)
		{
			// A later call for the same part overwrites the id; a null id is stored, and
			// GetElement in BaseCustomization then finds no look for the part.
			_elementDict[part] = elementKey;
		}

		public bool TryGetElementKey(EPart part, out string elementKey)
		{
			return _elementDict.TryGetValue(part, out elementKey);
		}

		public void SetColor(EPart part, EColorMask mask, Color32 color)
		{
			if (!_colorDict.ContainsKey(part))
			{
				_colorDict.Add(part, new Dictionary<EColorMask, Color32>());
			}
			_colorDict[part][mask] = color;
		}

		public bool TryGetColor(EPart part, EColorMask mask, out Color32 color)
		{
			// When the part or mask is missing the colour stays (0, 0, 0, 0), so callers must
			// check the returned bool and not the colour.
			color = default(Color32);
			Dictionary<EColorMask, Color32> masks;
			return _colorDict.TryGetValue(part, out masks) && masks.TryGetValue(mask, out color);
		}

		/// <summary>
		/// True when a colour is set for the part's mask.
		/// </summary>
		public bool HasMask(EPart part, EColorMask mask)
		{
			Color32 color;
			return TryGetColor(part, mask, out color);
		}

		public Dictionary<string, object> WriteJsonDict()
		{
			Dictionary<string, object> elements = new Dictionary<string, object>();
			foreach (KeyValuePair<EPart, string> element in _elementDict)
			{
				// Keys are enum names, e.g. EPart.HEAD is written as "HEAD".
				elements[element.Key.ToString()] = element.Value;
			}
			Dictionary<string, object> colors = new Dictionary<string, object>();
			foreach (KeyValuePair<EPart, Dictionary<EColorMask, Color32>> part in _colorDict)
			{
				Dictionary<string, object> masks = new Dictionary<string, object>();
				foreach (KeyValuePair<EColorMask, Color32> mask in part.Value)
				{
					// For example, an opaque red mask is written as [255, 0, 0, 255].
					masks[mask.Key.ToString()] = new int[] { mask.Value.r, mask.Value.g, mask.Value.b, mask.Value.a };
				}
				colors[part.Key.ToString()] = masks;
			}

			// Every dictionary here is built fresh on each call, so changing the result does not
			// touch this look.
			Dictionary<string, object> jsonDict = new Dictionary<string, object>();
			jsonDict["ModelType"] = _modelType.ToString();
			jsonDict["Elements"] = elements;
			jsonDict["Colors"] = colors;
			return jsonDict;
		}

		/// <summary>
		/// Replaces the whole look with the one in the JSON; a null dictionary leaves it empty.
		/// </summary>
		public void ReadJsonDict(Dictionary<string, object> jsonDict)
		{
			// Clearing first means parts absent from the JSON end up unset instead of keeping old
			// values; the model type is not reset.
			_elementDict.Clear();
			_colorDict.Clear();
			if (jsonDict == null)
			{
				return;
			}
			if (jsonDict.ContainsKey("ModelType"))
			{
				// Enum.Parse throws on an unknown name; because the dictionaries are already
				// cleared, a throw here or below leaves the look empty or partly read.
				_modelType = (EModelType)Enum.Parse(typeof(EModelType), Convert.ToString(jsonDict["ModelType"]));
			}
			Dictionary<string, object> elements = jsonDict.ContainsKey("Elements") ? jsonDict["Elements"] as Dictionary<string, object> : null;
			if (elements != null)
			{
				foreach (KeyValuePair<string, object> element in elements)
				{
					// A value that is not a string is stored as a null id.
					SetElementKey((EPart)Enum.Parse(typeof(EPart), element.Key), element.Value as string);
				}
			}
			Dictionary<string, object> colors = jsonDict.ContainsKey("Colors") ? jsonDict["Colors"] as Dictionary<string, object> : null;
			if (colors != null)
			{
				foreach (KeyValuePair<string, object> part in colors)
				{
					foreach (KeyValuePair<string, object> mask in (Dictionary<string, object>)part.Value)
					{
						// Expects an int[] of at least four entries, as WriteJsonDict produces;
						// any other value type fails this cast.
						int[] rgba = (int[])mask.Value;
						SetColor((EPart)Enum.Parse(typeof(EPart), part.Key), (EColorMask)Enum.Parse(typeof(EColorMask), mask.Key), new Color32((byte)rgba[0], (byte)rgba[1], (byte)rgba[2], (byte)rgba[3]));
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds an empty look for a category: a male rider for HUMANOID, a bike otherwise.
	/// </summary>
	public static class CustomSerializeInfoFactory
	{
		public static CustomSerializeInfo CreateEmptySerializeInfo(string character, EModelCategory category)
		{
			// Every category other than HUMANOID gets a bike look.
			if (category == EModelCategory.HUMANOID)
			{
				return new CharacterSerializeInfo(character, EModelType.MALE);
			}
			return new CustomSerializeInfo(character, EModelType.BIKE);
		}
	}
}
