using System;
using System.Resources;

namespace DALTALIX
{
	/// <summary>
	/// Reads the library's own embedded resources (DALTALIX.Resources).
	/// </summary>
	public static class ResourceMgmt
	{
		/// <summary>
		/// The phrase hidden resources are encrypted under. No hidden resource is shipped.
		/// </summary>
		public const string STD_KEY_PHRASE = "DALTALIX.Resources";

		private static readonly ResourceManager Resources = new ResourceManager("DALTALIX.Resources", typeof(ResourceMgmt).Assembly);

		/// <summary>
		/// Returns the named resource, or null when there is none.
		/// </summary>
		public static object GetObject(string Name)
		{
			return Resources.GetObject(Name);
		}
	}
}
