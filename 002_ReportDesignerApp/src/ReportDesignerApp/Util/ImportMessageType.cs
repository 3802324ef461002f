/*
 * Message severity; Save writes these names as text and Load parses them back.
 */
namespace ReportDesignerApp.Util
{
	internal enum ImportMessageType
	{
		Information,
		Warning,
		Error
	}
}
