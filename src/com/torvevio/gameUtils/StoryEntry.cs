/*
 * Parses one child node of a story frame's XML into an entry. The kind comes from the node name,
 * the text from the inner text, and the display and action options from attributes, each with a
 * default. The entry also holds sprites assigned from outside. StoryFrame's click handlers find
 * the clicked entry by comparing those sprites.
 */
using System;
using System.Xml;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;
using UnityEngine;

namespace com.torvevio.gameUtils {
	public class StoryEntry {					
		public enum StoryEntryType {
			Text,
			Image,
			Button,
			Checkbox
		}
		
		private StoryEntryType _type;
		private string _content;
		private XmlNode _node;
		private string _value;
		private string _changeVariable;
		private int _actionFrame;
		private bool _actionResult;
		private string _showVariable;
		private string _resSrc;
		/// <summary>
		/// Set from outside through set_mainSprite. Click handlers match it against the clicked
		/// sprite.
		/// </summary>
		private Sprite _mainSprite;
		private Sprite _additionalSprite;
		private int _fontSize;
		private int _animFrames;
		private int _scale;
		private bool _autoAnim;

		public StoryEntry(XmlNode aNode) {
			_node = aNode;
			_mainSprite = null;
			_additionalSprite = null;
			InterpreteNode();
		}

		private void InterpreteNode() {
			// Only the start of the name is checked, so "button2" is a Button. Any other name is
			// Text, including "#text" for plain text nodes.
			if (_node.Name.StartsWith("button", StringComparison.Ordinal)) {
				_type = StoryEntryType.Button;
			} else if (_node.Name.StartsWith("img", StringComparison.Ordinal)) {
				_type = StoryEntryType.Image;
			} else if (_node.Name.StartsWith("checkbox", StringComparison.Ordinal)) {
				_type = StoryEntryType.Checkbox;
			} else {
				_type = StoryEntryType.Text;
			}
			_content = _node.InnerText;
			// Such content is used as a string resource key: "id:title" is looked up as "title".
			// Replace removes every "id:" in the text, not only the prefix.
			if (_content.StartsWith("id:", StringComparison.Ordinal)) {
				string id = _content.Replace("id:", string.Empty);
				_content = AndroidStringsReader.GetString(id);
			}
			
			// Only the exact value "1" turns automatic animation on.
			if (_node.Attributes["autoAnim"] != null && _node.Attributes["autoAnim"].Value.Equals("1")) {
				_autoAnim = true;
			} else {
				_autoAnim = false;
			}
			if (_node.Attributes["animFrames"] != null) {
				// Convert.ToInt32 throws on non-numeric text, and construction fails with it.
				_animFrames = Convert.ToInt32(_node.Attributes["animFrames"].Value);
			} else {
				_animFrames = 1;
			}
			if (_node.Attributes["fontSize"] != null) {
				_fontSize = Convert.ToInt32(_node.Attributes["fontSize"].Value);
			} else {
				_fontSize = 14;//standard font size
			}
			// The size is scaled to a 700-pixel screen height, and the cast truncates. A size of
			// 14 becomes 28 on a 1400-pixel-high screen and 12 on a 600-pixel one.
			_fontSize = (int) (_fontSize * ((float)Screen.height) / 700f);
			if (_node.Attributes["scale"] != null) {
				_scale = Convert.ToInt32(_node.Attributes["scale"].Value);
			} else {
				_scale = 100;
			}
			if (_node.Attributes["value"] != null) {
				_value = _node.Attributes["value"].Value;
			} else {
				_value = null;
			}
			if (_node.Attributes["change"] != null) {
				_changeVariable = _node.Attributes["change"].Value;
			} else {
				_changeVariable = null;
			}
			
			// A frame of -1 means no frame jump. An action of "frame:3" gives 3, and "result"
			// marks an entry that ends the frame. Any other action leaves both defaults.
			_actionFrame = -1;
			_actionResult = false;
			if (_node.Attributes["action"] != null) {
				string action = _node.Attributes["action"].Value;
				if (action.Contains("frame:")) {
					action = action.Replace("frame:", string.Empty);
					_actionFrame = Convert.ToInt32(action);
				} else if (action.Equals("result")) {
					_actionResult = true;
				}
			}
			if (_node.Attributes["show"] != null) {
				_showVariable = _node.Attributes["show"].Value;
			} else {
				_showVariable = null;
			}
			if (_node.Attributes["resSrc"] != null) {
				_resSrc = _node.Attributes["resSrc"].Value;
			} else {
				_resSrc = null;
			}
		}

		public virtual StoryEntryType get_type() {
			return _type;
		}

		public virtual string get_content() {
			return _content;
		}

		public virtual string get_value() {
			return _value;
		}

		public virtual string get_changeVariable() {
			return _changeVariable;
		}

		public virtual int get_actionFrame() {
			return _actionFrame;
		}

		public virtual bool get_actionResult() {
			return _actionResult;
		}

		public virtual string get_showVariable() {
			return _showVariable;
		}

		public virtual string get_resSrc() {
			return _resSrc;
		}

		public virtual Sprite get_mainSprite() {
			return _mainSprite;
		}

		public virtual int get_fontSize() {
			return _fontSize;
		}

		public virtual int get_frames() {
			return _animFrames;
		}

		public virtual int get_scale() {
			return _scale;
		}

		public virtual bool get_autoAnim() {
			return _autoAnim;
		}

		public virtual void set_mainSprite(Sprite s) {
			_mainSprite = s;
		}

		public virtual Sprite get_additionalSprite() {
			return _additionalSprite;
		}

		public virtual void set_additionalSprite(Sprite s) {
			_additionalSprite = s;
		}
	}
}
