/*
 * A trie node that maps lowercased characters to child nodes, with IsLeafNode marking the end of a
 * listed word.
 */
using System.Collections.Generic;
using Assets.Scripts.Util;

namespace Assets.Scripts.Util
{
	internal class BadWordNode
	{
		private readonly Dictionary<char, BadWordNode> _nodeMap = new Dictionary<char, BadWordNode>();

		public bool IsLeafNode { get; set; }

		public BadWordNode()
		{
			IsLeafNode = false;
		}

		/// <summary>
		/// Reuses an existing child, so words sharing a prefix share nodes and adding a word a
		/// second time changes nothing.
		/// </summary>
		public BadWordNode AddChild(char character)
		{
			char c = char.ToLower(character);
			BadWordNode badWordNode = FindChild(c);
			if (badWordNode == null)
			{
				badWordNode = new BadWordNode();
				_nodeMap.Add(c, badWordNode);
			}
			return badWordNode;
		}

		public BadWordNode FindChild(char character)
		{
			char c = char.ToLower(character);
			BadWordNode value;
			_nodeMap.TryGetValue(c, out value);
			return value;
		}
	}
}
