/*
 * Holds two fixed identifier strings, named Local and Default, for special groups.
 */
namespace JalveTec.Presentation.ViewModel {
	public static class SpecialGroupName {
		public static readonly string Local = "{EE02D7B2-12AC-447F-8682-E834C38F4DBF}";
		public static readonly string Default = "{748B62A0-4945-441E-9339-473F719061FD}";
	}
}
