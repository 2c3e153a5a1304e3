using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Belnedex.Utilities
{
	/// <summary>
	/// C# Serialize 関数群.
	/// </summary>
	public static class SerializeTools
	{
		/// <summary>
		/// オブジェクトをバイト配列にシリアライズする.
		/// </summary>
		/// <param name="obj">シリアライズするオブジェクト.</param>
		/// <returns>バイト配列.</returns>
		public static byte[] Serialize(object obj)
		{
			BinaryFormatter f = new BinaryFormatter();
			MemoryStream m = new MemoryStream();
			f.Serialize(m, obj);
			// ToArray copies only the written bytes, not the stream's larger internal buffer.
			byte[] o = m.ToArray();
			m.Close();
			m.Dispose();
			return o;
		}
		
		/// <summary>
		/// オブジェクトをバイト配列から復元する.
		/// </summary>
		/// <param name="objectBytes">バイト配列.</param>
		/// <returns>復元したオブジェクト.</returns>
		public static object Deserialize(byte[] objectBytes)
		{
			BinaryFormatter f = new BinaryFormatter();
			// A null array throws here.
			MemoryStream m = new MemoryStream(objectBytes);
			object obj = f.Deserialize(m);
			m.Close();
			m.Dispose();
			return obj;
		}

		/// <summary>
		/// オブジェクトのディープコピーを行う.
		/// </summary>
		/// <param name="obj">コピーするオブジェクトの参照.</param>
		/// <returns>オブジェクトのコピーの参照.</returns>
		public static object DeepClone(object obj)
		{
			// Every object reachable from obj must be serializable, or this throws; the returned
			// graph shares no references with obj.
			return Deserialize(Serialize(obj));
		}
	}
}
