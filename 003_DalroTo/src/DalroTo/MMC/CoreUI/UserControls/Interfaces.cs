/*
 * Declares contracts for grid-based user controls: typed cloning, per-cell template parameters,
 * binding a data source to a grid, hint text per property, and a row and column grid of keys,
 * values and styles for quick-watch display.
 */
using System;
using System.Drawing;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// IClonableData interface.
	/// </summary>
	public interface IClonableData
	{
		T Clone<T>();
	}

	/// <summary>
	/// IDataGridViewCellTemplate interface.
	/// </summary>
	public interface IDataGridViewCellTemplate
	{
		object Parameter { get; set; }

		object Discriminator { get; set; }
	}

	/// <summary>
	/// IGridView interface.
	/// </summary>
	public interface IGridView
	{
		bool Initialized { get; set; }

		/// <summary>
		/// bWorkOnCopy defaults to true when callers omit it.
		/// </summary>
		void ApplyDataSource(Enum entityType, object dataSource, bool bWorkOnCopy = true);
	}

	/// <summary>
	/// IPropertyHintGenerator interface.
	/// </summary>
	public interface IPropertyHintGenerator
	{
		string GetHint(object data, string propertyName, bool bIsHeader);
	}

	/// <summary>
	/// IQuickWatchElements interface.
	/// </summary>
	public interface IQuickWatchElements
	{
		/// <summary>
		/// Gives the bounds used with the per-cell getters below.
		/// </summary>
		int GetMaxRow();

		int GetMaxColumn();

		string GetKey(int row, int col);

		object GetValue(int row, int col);

		object GetIdentifierFor(int row, int col);

		Font GetStyleFont(int row, int col);

		bool GetStyleDrawLine(int row, int col);
	}
}
