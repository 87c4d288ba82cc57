// Stands in for an app store's in-app purchase SDK (billing). No store is reached and nothing is
// charged: every purchase answers Cancelled, unless a test has itself called Store.SetTestPayments(true).
using System;
using System.Collections.Generic;

namespace Billing
{
	public enum PurchaseState { Paid, Cancelled, Failed }

	public class Receipt
	{
		public string ProductId;
		public string OrderId;
		public PurchaseState State;
	}

	public static class Store
	{
		private static bool testPayments;
		private static int lastOrder;
		private static readonly Dictionary<string, string> paidOrders = new Dictionary<string, string>();

		/// <summary>For tests only: while on, purchases are answered Paid with a new order id.</summary>
		public static void SetTestPayments(bool pay)
		{
			testPayments = pay;
		}

		/// <summary>Buys one unit of the product; the callback gets the receipt.</summary>
		public static void Purchase(string productId, Action<Receipt> callback)
		{
			Receipt receipt = new Receipt { ProductId = productId, State = PurchaseState.Cancelled };
			if (testPayments)
			{
				receipt.State = PurchaseState.Paid;
				receipt.OrderId = "order-" + (++lastOrder);
				paidOrders[receipt.OrderId] = productId;
			}
			callback(receipt);
		}

		/// <summary>Order check: true only for a paid order this store issued for that product.</summary>
		public static bool VerifyOrder(Receipt receipt)
		{
			string product;
			return receipt.OrderId != null && paidOrders.TryGetValue(receipt.OrderId, out product) && product == receipt.ProductId;
		}
	}
}
