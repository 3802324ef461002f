namespace ReportDesignerApp.Util
{
	/// <summary>
	/// One message of an import: its kind and its text.
	/// </summary>
	internal class ImportMessage
	{
		public ImportMessage(ImportMessageType type, string text)
		{
			Type = type;
			Text = text;
		}

		public ImportMessageType Type { get; }

		public string Text { get; }
	}
}
