namespace DalroTo.MMC.CoreUI.Tools.ContainerExtensions
{
	/// <summary>
	/// OneParamFunc delegate.
	/// </summary>
	public delegate void OneParamFunc<T>(T param);

	/// <summary>
	/// OneParamOneResultFunc delegate.
	/// </summary>
	public delegate TResult OneParamOneResultFunc<TParam, TResult>(TParam param);
}
