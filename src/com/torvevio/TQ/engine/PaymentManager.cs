/*
 * Holds purchase state behind one lazily created instance reached through Obj. The connection flag
 * reported here is constant false, so SKUPrice yields null, and the init and dispose hooks do
 * nothing.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace com.torvevio.TQ.engine
{
	public class PaymentManager
	{
		private string _developerPayLoad = null;
		private Dictionary<string, string> _skuPrices = null;
		private List<string> _purchasedItems = null;
		private bool _localCheckDone = false;
		private List<string> _inAppSKUs = null;
		
		private PaymentManager ()
		{
			_purchasedItems = new List<string> ();
			_localCheckDone = false;
			_skuPrices = null;
			_inAppSKUs = null;
		}
		
		private static PaymentManager _theObj = null;
		public static PaymentManager Obj {
			get {
				if (_theObj == null) {
					_theObj = new PaymentManager ();
				}
				return _theObj;
			}
		}
		
		public virtual bool ServiceConnected 
		{
			get 
			{
				return false;
			}
		}
		
		public virtual void InitPayments(List<string> skuList)
		{
				
		}
		
		public virtual void DisposePayments()
		{
			
		}
		
		public virtual Dictionary<string, string> SKUPrice
		{
			get
			{
				// Price data is hidden until ServiceConnected reports true, which this class's own
				// property never does.
				if (!ServiceConnected)
				{
					return null;
				}
				return _skuPrices;
			}
		}
		
		
	}
}
