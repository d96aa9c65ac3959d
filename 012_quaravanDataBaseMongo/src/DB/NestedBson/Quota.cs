/*
 * Wraps a nested BSON sub-document holding six optional integer quota values, each read through
 * GetAsNullableInt and written through SetNullableInt under its key constant. GetAllQuotas walks
 * BaseKeys.AllKeys to build a map of every quota.
 */
using MongoDB.Bson;
using quaravan.Core.DB.NestedBson;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB.NestedBson {
	internal abstract class Quota : DBBson.DBNestedBson, IQuota {

		internal struct BaseKeys {
			/// <summary>
			/// Order here matches the declaration order of the Types enum below, though no shown
			/// code maps one to the other.
			/// </summary>
			internal static readonly string[] AllKeys = new string[] { TOTAL, COLOR, PRINT, COPY, SCAN, FAX };

			internal const string TOTAL = "total";

			internal const string COLOR = "color";

			internal const string PRINT = "print";

			internal const string COPY = "copy";

			internal const string SCAN = "scan";

			internal const string FAX = "fax";
		}

		public enum Types {
			Total,
			Color,
			Print,
			Copy,
			Scan,
			Fax
		}

		internal Quota(DBBson parent, string bsonKey) : base(parent, bsonKey) {
		}

		public int? Total {
			get {
				return GetAsNullableInt(BaseKeys.TOTAL);
			}
			set {
				SetNullableInt(BaseKeys.TOTAL, value);
			}
		}

		public int? Color {
			get {
				return GetAsNullableInt(BaseKeys.COLOR);
			}
			set {
				SetNullableInt(BaseKeys.COLOR, value);
			}
		}

		public int? Print {
			get {
				return GetAsNullableInt(BaseKeys.PRINT);
			}
			set {
				SetNullableInt(BaseKeys.PRINT, value);
			}
		}

		public int? Copy {
			get {
				return GetAsNullableInt(BaseKeys.COPY);
			}
			set {
				SetNullableInt(BaseKeys.COPY, value);
			}
		}

		public int? Scan {
			get {
				return GetAsNullableInt(BaseKeys.SCAN);
			}
			set {
				SetNullableInt(BaseKeys.SCAN, value);
			}
		}

		public int? Fax {
			get {
				return GetAsNullableInt(BaseKeys.FAX);
			}
			set {
				SetNullableInt(BaseKeys.FAX, value);
			}
		}

		/// <summary>
		/// Returns six entries, one per AllKeys element, in that array's order; a value is null
		/// wherever GetAsNullableInt yields null for its key.
		/// </summary>
		public Map<string, int?> GetAllQuotas() {
			Map<string, int?> ret = new();
			foreach (string _key in BaseKeys.AllKeys) {
				ret.Put(_key, GetAsNullableInt(_key));
			}
			return ret;
		}
	}
}
