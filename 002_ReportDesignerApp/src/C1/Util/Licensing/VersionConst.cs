using System.Resources;
using System.Windows;
using System.Windows.Threading;

namespace C1.Util.Licensing
{
		/// <summary>
		/// Holds the version number.
		/// </summary>
		internal static class VersionConst
		{
				/// <summary>
				/// Contains the last parts of the version number.
				/// </summary>
				private const string _build = ".20222.566";
				/// <summary>
				/// Contains the major and minor numbers of the version.
				/// </summary>
				private const string _majorMinor = "2.0";
				/// <summary>
				/// Full build number.
				/// </summary>
				internal const string VerString = _majorMinor + _build;
				/// <summary>
				/// Full build number.
				/// </summary>
				internal const string VersionStr = _majorMinor + _build;
		}
}
