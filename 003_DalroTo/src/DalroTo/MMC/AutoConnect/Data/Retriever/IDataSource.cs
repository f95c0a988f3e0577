using System;
using System.Runtime.CompilerServices;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// Interface is setting abstraction. Different classes will allow e.g. using the Windows registry,
	/// a WMI/COM object or an actual database 
	/// <summary>
	/// IDataSource interface.
	/// </summary>
	public interface IDataSource
	{

		/// <summary> Desired server name to connect to </summary>
		string ServerName { set; }

		/// <summary>
		/// Gets or sets the database location.
		/// </summary>
		/// <value>
		/// The database location.
		/// </value>
		string DatabaseLocation { get; set; }

		/// <summary>
		/// Gets the type of the location.
		/// </summary>
		/// <value>
		/// The type of the location.
		/// </value>
		LocationType LocationType { get; }

		/// <summary>
		/// Gets or sets whether downward compatibility is allowed.
		/// </summary>
		bool IsDownwardCompatible { get; set; }

		/// <summary>
		/// Gets the table structure.
		/// </summary>
		string RetrieveDatabaseStructure();

		/// <summary>
		/// Commits pending changes.
		/// </summary>
		bool Commit(ClassType classType = ClassType.Default);

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="classType">Type of the class.</param>
		object GetValue(
			string		property, 
			ClassType	classType	= ClassType.Default);

		/// <summary>
		/// Sets the setting's value.
		/// </summary>
		/// <param name="property">Property to be set</param>
		/// <param name="value">Property's new value</param>
		/// <param name="commit">If true, the new value will be instantly persisted; if false, it's necessary to call Commit to finally persist the value</param>
		/// <param name="classType">Type of the class.</param>
		bool SetValue(string property, object value, bool commit, ClassType classType = ClassType.Default);

		/// <summary>
		/// Writes the database structure.
		/// </summary>
		/// <param name="structure">The structure.</param>
		void WriteDatabaseStructure(string structure);

		/// <summary>
		/// Invalidates the data of the specified class type.
		/// </summary>
		/// <param name="classType">Type of the class.</param>
		void Invalidate(ClassType classType = ClassType.Default);

		/// <summary>
		/// Determines whether the specified access type is writable.
		/// </summary>
		/// <param name="accessType">Type of the access.</param>
		/// <returns>
		///   <c>true</c> if the specified access type is writable; otherwise, <c>false</c>.
		/// </returns>
		bool IsWritable(AccessType accessType);
	}
}
