namespace Dalroto.VelmeBex.BrinoTo
{
	using System;

	/// <summary>
	/// This Attribute assignes a property to a column in the edit view
	/// </summary>
	[AttributeUsage( AttributeTargets.Property, Inherited = true, AllowMultiple = false )]
	public class BindingSourceColumnAttribute : System.Attribute
	{
		string m_resourceId;
        /// <summary>
        /// This is assigned with the resource-IDs to find the display value, that is associated to the property
        /// </summary>
		public string ResourceId
		{
			set 
			{
				m_resourceId = value;
			}
			get 
			{
				return m_resourceId;
			}
		}
	}
}
