// Stands in for the Unity engine (UnityEngine.TextAsset): the content of a .json/.txt/.bytes file that
// Resources loads.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			m_Name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return m_Bytes; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
