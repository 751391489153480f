/*
 * Reads a store receipt whose Payload is JSON with a json field that itself holds a JSON string.
 * GetGooglePlayPayload parses both layers and returns null when Payload is empty.
 */
using System;
using Segment.Serialization;
using Logger = bento.Logger;
using LogManager = bento.LogManager;




namespace PeltaNor.Models
{
	[Serializable]
	public class AndroidReceipt
	{
		private static Logger Logger = LogManager.GetLogger("AndroidReceipt");

		class PayloadJson
		{
			public string json;
		}

		public string Payload { get; set; }
		public GooglePlayPayload GetGooglePlayPayload()
		{
			if (!string.IsNullOrEmpty(Payload))
			{
				// The first parse extracts the outer json field; the second turns that string into
				// the package name, product id and purchase token.
				PayloadJson payloadJson = JsonUtility.FromJson<PayloadJson>(Payload);
				Logger.Debug("Payload.json = " + payloadJson.json);
				return JsonUtility.FromJson<GooglePlayPayload>(payloadJson.json);
			}

			Logger.Error("Can't create GooglePlayReceipt from empty AndroidReceipt.Payload");

			return null;
		}
	}

	public class GooglePlayPayload
	{
		public string packageName;
		public string productId;
		public string purchaseToken;
	}
}
