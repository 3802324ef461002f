/*
 * Holds typed import messages and round-trips them through XML: a Messages root with one Message
 * element per entry, the type as an attribute and the text as content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ReportDesignerApp.Util
{
	class ImportMessages: List<ImportMessage>
	{
		public ImportMessage Add(ImportMessageType type, string text)
		{
			var message = new ImportMessage(type, text);

			Add(message);

			return message;
		}

		public void Save(string fileName)
		{
			// An empty list writes no file and leaves any existing one untouched.
			if (Count <= 0)
				return;

			var doc = new XmlDocument();

			var messagesNode = doc.AppendChild(doc.CreateElement("Messages"));

			foreach (var im in this)
			{
				var messageNode = messagesNode.AppendChild(doc.CreateElement("Message"));

				messageNode.Attributes.Append(doc.CreateAttribute("type")).Value = im.Type.ToString();
				messageNode.InnerText = im.Text;
			}

			doc.Save(fileName);
		}

		public void Load(string fileName)
		{
			// Cleared first, so a missing file yields an empty list.
			Clear();

			if (!File.Exists(fileName))
				return;

			var doc = new XmlDocument();
			doc.XmlResolver = null;

			doc.Load(fileName);

			foreach (XmlNode messageNode in doc.SelectNodes("Messages/Message"))
			{
				// Takes the first attribute by position, which Save writes as type; an unknown
				// name makes Enum.Parse throw.
				var messageType = (ImportMessageType)Enum.Parse(typeof(ImportMessageType), messageNode.Attributes[0].Value);

				Add(messageType, messageNode.InnerText);
			}
		}
	}
}
