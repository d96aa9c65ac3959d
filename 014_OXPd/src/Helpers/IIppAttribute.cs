namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	/// <summary>
	/// A single IPP attribute with its wire bytes and its decoded parts.
	/// </summary>
	public interface IIppAttribute
	{
		
		/// <summary>
		/// <para>The complete contents of this attribute, including the value tag bytes, name
		/// length bytes, name, value length bytes, and value bytes.</para>
		/// </summary>
		byte[] GetBytes();
		
		/// <summary>
		/// <para>The single-byte tag identifying the value data type.</para>
		/// </summary>
		byte GetValueTag();
		
		/// <summary>
		/// <para>The name of the attribute.</para>
		/// </summary>
		string GetName();
		
		/// <summary>
		/// <para>The value of the attribute.</para>
		/// </summary>
		object GetValue();
		
		/// <summary>
		/// <para>The value, as an array of bytes.</para>
		/// </summary>
		byte[] GetValueBytes();
	}
}
