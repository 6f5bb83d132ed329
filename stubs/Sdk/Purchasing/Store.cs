// Stand-in for Unity IAP's store (UnityEngine.Purchasing; not the real service): billing is not rebuilt, every purchase is declined.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public class ProductMetadata
	{
		public ProductMetadata(string localizedPriceString, string localizedTitle, string localizedDescription, string isoCurrencyCode, decimal localizedPrice)
		{
			this.localizedPriceString = localizedPriceString;
			this.localizedTitle = localizedTitle;
			this.localizedDescription = localizedDescription;
			this.isoCurrencyCode = isoCurrencyCode;
			this.localizedPrice = localizedPrice;
		}

		public string localizedPriceString { get; private set; }

		public string localizedTitle { get; private set; }

		public string localizedDescription { get; private set; }

		public string isoCurrencyCode { get; private set; }

		public decimal localizedPrice { get; private set; }
	}

	/// <summary>
	/// A configured product. With no store there is no price: the title is the product id, price and description are empty.
	/// </summary>
	public class Product
	{
		public Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase { get; private set; }

		public string transactionID { get; internal set; }

		public string receipt { get; internal set; }

		public bool hasReceipt
		{
			get { return !string.IsNullOrEmpty(receipt); }
		}
	}

	public class ProductCollection
	{
		private readonly Product[] _products;

		public ProductCollection(Product[] products)
		{
			_products = products;
		}

		public Product[] all
		{
			get { return _products; }
		}

		/// <summary>
		/// The product with this id, or null.
		/// </summary>
		public Product WithID(string id)
		{
			return _products.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);

		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);

		void InitiatePurchase(string productId);

		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	/// <summary>
	/// TEST-ONLY switch for the stand-in store. Nothing in the stand-in, the game, its settings or config calls it;
	/// only a test's own code. Without it every purchase is declined.
	/// </summary>
	public static class StandInStore
	{
		private static int _paidPurchases;

		/// <summary>
		/// TEST-ONLY: the next InitiatePurchase is treated as paid and goes to ProcessPurchase with a stand-in receipt.
		/// Each call pays for one purchase.
		/// </summary>
		public static void PayNextPurchase()
		{
			_paidPurchases++;
		}

		/// <summary>
		/// TEST-ONLY: drops any paid purchases not used yet.
		/// </summary>
		public static void Reset()
		{
			_paidPurchases = 0;
		}

		internal static bool TakePaidPurchase()
		{
			if (_paidPurchases <= 0)
			{
				return false;
			}
			_paidPurchases--;
			return true;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Calls listener.OnInitialized before it returns, with a controller holding the configured products
		/// (no receipts); OnInitializeFailed(NoProductsAvailable) when none were configured.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Product[] products = builder.Products
				.Select(d => new Product(d, new ProductMetadata(string.Empty, d.id, string.Empty, string.Empty, 0m)))
				.ToArray();
			if (products.Length == 0)
			{
				Debug.Log("[Unity IAP stand-in] no products configured");
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Debug.Log("[Unity IAP stand-in] initialized with " + products.Length + " products (purchases are declined)");
			StandInStoreController controller = new StandInStoreController(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
		}
	}

	internal sealed class StandInStoreController : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private readonly IStoreListener _listener;

		public StandInStoreController(IStoreListener listener, ProductCollection products)
		{
			_listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId);
			if (product == null)
			{
				Debug.Log("[Unity IAP stand-in] unknown product " + productId);
				_listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, productId, ProductType.Consumable), new ProductMetadata(string.Empty, productId, string.Empty, string.Empty, 0m)), PurchaseFailureReason.ProductUnavailable);
				return;
			}
			InitiatePurchase(product);
		}

		/// <summary>
		/// Answers later, as a store does, from its next Update in the frame loop: declines with PaymentDeclined,
		/// unless a test has called StandInStore.PayNextPurchase: then the product gets a transaction id and a
		/// stand-in receipt and goes to ProcessPurchase.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			bool paid = StandInStore.TakePaidPurchase();
			StandIns.NextFrame.Run(() => Answer(product, paid));
		}

		private void Answer(Product product, bool paid)
		{
			if (!paid)
			{
				Debug.Log("[Unity IAP stand-in] purchase of " + product.definition.id + " declined: no billing");
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			string transactionId = "standin-" + Guid.NewGuid().ToString("N");
			Dictionary<string, object> receipt = new Dictionary<string, object>();
			receipt["Store"] = "StandInStore";
			receipt["TransactionID"] = transactionId;
			receipt["ProductID"] = product.definition.storeSpecificId;
			receipt["Payload"] = "stand-in test purchase, not paid";
			product.transactionID = transactionId;
			product.receipt = JsonFx.Json.JsonWriter.Serialize(receipt);
			Debug.Log("[Unity IAP stand-in] TEST purchase of " + product.definition.id + " treated as paid");
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public void ConfirmPendingPurchase(Product product)
		{
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			if (this is T)
			{
				return (T)(object)this;
			}
			throw new ArgumentException("stand-in: no store extension " + typeof(T).Name);
		}

		/// <summary>
		/// There is no store to restore from: the callback gets false.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("[Unity IAP stand-in] restore: no store");
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
