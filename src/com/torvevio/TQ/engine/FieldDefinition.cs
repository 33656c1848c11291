/*
 * Copies a fixed set of attributes from the XML element the reader is positioned on into a string
 * dictionary. getDefAttr returns the stored value, or an empty string for any attribute that was
 * missing.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace com.torvevio.TQ.engine
{
	public class FieldDefinition
	{
		Dictionary<string, string> _values;

		/// <summary>
		/// The reader must already be on the definition element, because GetAttribute reads
		/// attributes of the current node.
		/// </summary>
		public FieldDefinition( XmlTextReader aDefNode )
		{
			 _values = new Dictionary<string, string>();

			InterpreteNode( aDefNode );
	    }

		public virtual string getDefAttr(string Attr)
		{
			// An attribute that is present but empty also comes back empty, so callers can't tell
			// it from a missing one.
			if (_values.ContainsKey(Attr))
				return _values[Attr];
			return string.Empty;
		}

		private void InterpreteNode( XmlTextReader xmlReader )
		{
			 // Twelve attribute names are copied; any other attribute on the element is ignored,
			 // and values are stored as raw strings.
			 if( xmlReader.GetAttribute("type") != null )
				_values["type"] = xmlReader.GetAttribute("type");
			 if( xmlReader.GetAttribute("oldStyleVal") != null )
				_values["oldStyleVal"] = xmlReader.GetAttribute("oldStyleVal");
			 if( xmlReader.GetAttribute("isBox") != null )
				_values["isBox"] = xmlReader.GetAttribute("isBox");
			 if( xmlReader.GetAttribute("fireDestroyable") != null )
				_values["fireDestroyable"] = xmlReader.GetAttribute("fireDestroyable");
			 if( xmlReader.GetAttribute("isCollectible") != null )
				_values["isCollectible"] = xmlReader.GetAttribute("isCollectible");
			 if( xmlReader.GetAttribute("autoAnim") != null )
				_values["autoAnim"] = xmlReader.GetAttribute("autoAnim");
			 if( xmlReader.GetAttribute("isBonus") != null )
				_values["isBonus"] = xmlReader.GetAttribute("isBonus");
			 if(xmlReader.GetAttribute("moveBox") != null )
				_values["moveBox"] = xmlReader.GetAttribute("moveBox");
			 if( xmlReader.GetAttribute("moveRobot") != null )
				_values["moveRobot"] = xmlReader.GetAttribute("moveRobot");
		     if( xmlReader.GetAttribute("maximumMoves") != null )
				_values["maximumMoves"] = xmlReader.GetAttribute("maximumMoves");
			 if( xmlReader.GetAttribute("animFlash") != null )
				_values["animFlash"] = xmlReader.GetAttribute("animFlash");
		     if( xmlReader.GetAttribute("isMovable") != null)
				_values["isMovable"] = xmlReader.GetAttribute("isMovable");
		}
	}
}
