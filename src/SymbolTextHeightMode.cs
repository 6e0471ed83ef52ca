namespace Renvizo.Audio.Design
{
	/// <summary>
	/// Defines how symbol text height is applied.
	/// </summary>
	public enum SymbolTextHeightMode
	{
		/// <summary>
		/// Value 0 is the enum default, so unset fields read as Classic.
		/// </summary>
		Classic = 0,
		Enhanced = 1
	}
}
