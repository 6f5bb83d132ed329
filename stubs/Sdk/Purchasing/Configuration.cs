// Stand-in for Unity IAP's catalogue set-up (UnityEngine.Purchasing; not the real service): products are only listed, never sold.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	/// <summary>
	/// Store-specific ids of one product: Add(id, store names...).
	/// </summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> _idByStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
			{
				_idByStore[store] = id;
			}
		}

		internal string IdFor(string store, string fallback)
		{
			string id;
			return store != null && _idByStore.TryGetValue(store, out id) ? id : fallback;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return _idByStore.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }

		public string storeSpecificId { get; private set; }

		public ProductType type { get; private set; }
	}

	/// <summary>
	/// The purchasing module; the stand-in has a single one with no store behind it.
	/// </summary>
	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule Module = new StandardPurchasingModule();

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return Module;
		}

		/// <summary>
		/// The store whose ids are used: GooglePlay on Android, AppleAppStore on iOS, none elsewhere.
		/// </summary>
		internal string StoreName
		{
			get
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					return GooglePlay.Name;
				}
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return AppleAppStore.Name;
				}
				return null;
			}
		}
	}

	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

		private ConfigurationBuilder(IPurchasingModule module)
		{
			Module = module;
		}

		internal IPurchasingModule Module { get; private set; }

		internal IEnumerable<ProductDefinition> Products
		{
			get { return _products; }
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder(first);
		}

		/// <summary>
		/// A product added twice under the same id replaces the earlier one.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			StandardPurchasingModule standard = Module as StandardPurchasingModule;
			string store = standard != null ? standard.StoreName : null;
			string storeSpecificId = storeIDs != null ? storeIDs.IdFor(store, id) : id;
			_products.RemoveAll(p => p.id == id);
			_products.Add(new ProductDefinition(id, storeSpecificId, type));
			return this;
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	/// <summary>
	/// A purchasing module handed to ConfigurationBuilder.Instance.
	/// </summary>
	public interface IPurchasingModule
	{
	}
}
