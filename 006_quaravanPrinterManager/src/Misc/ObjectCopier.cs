/*
 * Deep-copies a serializable object by writing it with BinaryFormatter into a memory stream and
 * reading it back; null input returns default(T), and a type T not marked serializable throws
 * ArgumentException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace quaravan.PrinterManager.Misc {
	internal static class ObjectCopier {
		public static T Clone<T>(T source) {
			if (!typeof (T).IsSerializable) {
				throw new ArgumentException("The type must be serializable.", "source");
			}

			// Don't serialize a null object, simply return the default for that object
			if (ReferenceEquals(source, null)) {
				return default(T);
			}
			IFormatter formatter = new BinaryFormatter();
			Stream stream = new MemoryStream();
			using (stream) {
				formatter.Serialize(stream, source);
				stream.Seek(0, SeekOrigin.Begin);
				return (T) formatter.Deserialize(stream);
			}
		}
	}
}
