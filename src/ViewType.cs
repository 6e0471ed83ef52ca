namespace Renvizo.Audio.Design
{
	/// <summary>
	/// Defines the different views that a symbol can have.
	/// </summary>
	public enum ViewType
	{
		/// <summary>
		/// Explicit values keep stored numbers stable if members are reordered.
		/// </summary>
		Front = 0,
		Rear = 1,
		Side = 2,
		Plan = 3
	}
}
