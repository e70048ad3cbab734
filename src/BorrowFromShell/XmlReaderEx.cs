using System;
using System.Xml;

namespace JetBrains.Launcher.Msil.BorrowFromShell
{
	/// <summary>
	/// Moves an <see cref="XmlReader"/> element by element.
	/// </summary>
	internal static class XmlReaderEx
	{
		/// <summary>
		/// Moves to the next element start at the given depth, 0 being the root, past the
		/// declaration, comments and whitespace; throws when the document ends first.
		/// </summary>
		public static void ReadToElementStart(XmlReader reader, int depth)
		{
			while (reader.Read())
				if (reader.NodeType == XmlNodeType.Element && reader.Depth == depth)
					return;

			throw new XmlException("The document ended before an element start at depth " + depth + ".");
		}

		/// <summary>
		/// With the reader on an element's start tag, calls the action once for each direct child
		/// element, with the reader on that child's start tag, and moves past the child's whole
		/// subtree whatever the action read; ends past the parent's end tag.
		/// </summary>
		public static void ReadElementChildren(XmlReader reader, Action<XmlReader> action)
		{
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			var depth = reader.Depth;
			reader.Read();
			while (!(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// Closing the subtree reader leaves the reader on the child's last node.
					using (var child = reader.ReadSubtree())
					{
						child.Read();
						action(child);
					}
				}

				reader.Read();
			}

			reader.Read();
		}
	}
}
