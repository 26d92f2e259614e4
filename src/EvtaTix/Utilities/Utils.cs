using System;

namespace EvtaTix.Utilities
{
	public static class Utils
	{
		/// <summary>
		/// Encodes a user id for an invite link's label (issue I/L).
		/// </summary>
		public static string Obfuscate(string value)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Reads back a label made by Obfuscate (issue L: install attribution).
		/// </summary>
		public static string Deobfuscate(string value)
		{
			throw new NotImplementedException();
		}
	}
}
