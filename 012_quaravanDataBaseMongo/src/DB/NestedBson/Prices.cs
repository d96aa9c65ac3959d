/*
 * Exposes a fixed set of named integer price fields stored in a nested BSON sub-document, with one
 * typed property per field that reads through GetAsInt and writes through SetInt using the
 * matching key constant. The two key arrays in BaseKeys drive the bulk readers, which walk an
 * array in order and copy each field into a fresh Map keyed by the raw BSON field name. The class
 * is abstract, so concrete subclasses supply the parent document and key through the constructor.
 */
using MongoDB.Bson;
using quaravan.Core;
using quaravan.Core.DB.NestedBson;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System.Security;

namespace quaravan.DataBase.Mongo.DB.NestedBson {
	internal abstract class Prices : DBBson.DBNestedBson, IPrices {

		internal struct BaseKeys {
			/// <summary>
			/// Lists all ten price keys and is the single source for GetAllPrices; a key added as a
			/// constant but not here will never appear in that map.
			/// </summary>
			internal static readonly string[] AllKeys = new string[] { BLACK_SMALL, BLACK_LARGE, FULL_COLOR_SMALL, FULL_COLOR_LARGE, TWIN_COLOR_SMALL, TWIN_COLOR_LARGE, ERASABLE_BLUE_SMALL, ERASABLE_BLUE_LARGE, SCAN_COLOR, SCAN_BLACK };

			/// <summary>
			/// Eight keys: the same set as AllKeys minus both erasable-blue keys, and with the
			/// twin-colour pair placed before the full-colour pair.
			/// </summary>
			internal static readonly string[] EsfKeys = new string[] { BLACK_SMALL, BLACK_LARGE, TWIN_COLOR_SMALL, TWIN_COLOR_LARGE, FULL_COLOR_SMALL, FULL_COLOR_LARGE, SCAN_COLOR, SCAN_BLACK };

			internal const string BLACK_SMALL = "black_small";

			internal const string BLACK_LARGE = "black_large";

			internal const string FULL_COLOR_SMALL = "full_color_small";

			internal const string FULL_COLOR_LARGE = "full_color_large";

			internal const string TWIN_COLOR_SMALL = "twin_color_small";

			internal const string TWIN_COLOR_LARGE = "twin_color_large";

			internal const string ERASABLE_BLUE_LARGE = "erasable_blue_large";

			internal const string ERASABLE_BLUE_SMALL = "erasable_blue_small";
			internal const string SCAN_COLOR = "scan_color";

			internal const string SCAN_BLACK = "scan_black";
		}

		internal Prices(DBBson parent, string bsonKey) : base(parent, bsonKey) {
		}

		public int BlackSmall {
			get {
				return GetAsInt(BaseKeys.BLACK_SMALL);
			}
			set {
				SetInt(BaseKeys.BLACK_SMALL, value);
			}
		}

		public int BlackLarge {
			get {
				return GetAsInt(BaseKeys.BLACK_LARGE);
			}
			set {
				SetInt(BaseKeys.BLACK_LARGE, value);
			}
		}

		public int FullColorSmall {
			get {
				return GetAsInt(BaseKeys.FULL_COLOR_SMALL);
			}
			set {
				SetInt(BaseKeys.FULL_COLOR_SMALL, value);
			}
		}

		public int FullColorLarge {
			get {
				return GetAsInt(BaseKeys.FULL_COLOR_LARGE);
			}
			set {
				SetInt(BaseKeys.FULL_COLOR_LARGE, value);
			}
		}

		public int TwinColorSmall {
			get {
				return GetAsInt(BaseKeys.TWIN_COLOR_SMALL);
			}
			set {
				SetInt(BaseKeys.TWIN_COLOR_SMALL, value);
			}
		}

		public int TwinColorLarge {
			get {
				return GetAsInt(BaseKeys.TWIN_COLOR_LARGE);
			}
			set {
				SetInt(BaseKeys.TWIN_COLOR_LARGE, value);
			}
		}

		public int ErasableBlueLarge {
			get {
				return GetAsInt(BaseKeys.ERASABLE_BLUE_LARGE);
			}
			set {
				SetInt(BaseKeys.ERASABLE_BLUE_LARGE, value);
			}
		}

		public int ErasableBlueSmall {
			get {
				return GetAsInt(BaseKeys.ERASABLE_BLUE_SMALL);
			}
			set {
				SetInt(BaseKeys.ERASABLE_BLUE_SMALL, value);
			}
		}

		public int ScanColor {
			get {
				return GetAsInt(BaseKeys.SCAN_COLOR);
			}
			set {
				SetInt(BaseKeys.SCAN_COLOR, value);
			}
		}

		public int ScanBlack {
			get {
				return GetAsInt(BaseKeys.SCAN_BLACK);
			}
			set {
				SetInt(BaseKeys.SCAN_BLACK, value);
			}
		}
		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an IPrices reference;
		/// the map gets one entry per AllKeys element, in that array's order.
		/// </summary>
		Map<string, int> IPrices.GetAllPrices() {
			Map<string, int> ret = new();
			foreach (string _key in BaseKeys.AllKeys) {
				ret.Put(_key, GetAsInt(_key));
			}
			return ret;
		}

		/// <summary>
		/// Same loop as GetAllPrices but over EsfKeys, so the result has eight entries and no
		/// erasable-blue prices.
		/// </summary>
		Map<string, int> IPrices.GetEsfPrices() {
			Map<string, int> ret = new();
			foreach (string _key in BaseKeys.EsfKeys) {
				ret.Put(_key, GetAsInt(_key));
			}
			return ret;
		}
	}
}
