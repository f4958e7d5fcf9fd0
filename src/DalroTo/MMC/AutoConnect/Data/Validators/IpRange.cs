/*
 * Parses range text once into inclusive low and high address bytes, then tests an address by
 * comparing its bytes against both. Bound turns each side into bytes, widening wildcards and
 * network prefixes down for the low side and up for the high side.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace DalroTo.MMC.AutoConnect.Data.Validators
{
	/// <summary>
	/// An address range: "*" (any address), one address, an IPv4 address with * for whole octets
	/// (10.1.*.*), a network (10.1.0.0/16) or two such bounds joined by "-", also in brackets
	/// ([10.0.0.1 - 10.0.0.99]). The constructor throws FormatException for anything else.
	/// </summary>
	public class IpRange
	{
		private readonly byte[] low_;
		private readonly byte[] high_;

		public IpRange(string range)
		{
			// Outer brackets and blanks go first; null throws.
			string text = range?.Trim().TrimStart('[').TrimEnd(']').Trim() ?? throw new FormatException("No address range.");
			if (text == "*")
			{
				// Only the IPv4 space: an IPv6 address has 16 bytes and never matches.
				low_ = new byte[4];
				high_ = new byte[] { 255, 255, 255, 255 };
				return;
			}
			string[] bounds = text.Split('-');
			if (bounds.Length > 2)
				throw new FormatException($"'{range}' is not an address range.");
			low_ = Bound(bounds[0].Trim(), false);
			high_ = Bound(bounds[bounds.Length - 1].Trim(), true);
			// Mixed IPv4 and IPv6 bounds, or a low bound above the high one, throw.
			if (low_.Length != high_.Length || Compare(low_, high_) > 0)
				throw new FormatException($"'{range}' is not an address range.");
		}

		public bool IsInRange(IPAddress address)
		{
			byte[] bytes = address.GetAddressBytes();
			return bytes.Length == low_.Length && Compare(bytes, low_) >= 0 && Compare(bytes, high_) <= 0;
		}

		/// <summary>The lowest or highest address a bound stands for.</summary>
		private static byte[] Bound(string text, bool bHigh)
		{
			int prefix = -1;
			int slash = text.IndexOf('/');
			if (slash >= 0)
			{
				prefix = int.Parse(text.Substring(slash + 1));
				text = text.Substring(0, slash);
			}
			byte[] bytes;
			if (text.Contains('*'))
			{
				string[] octets = text.Split('.');
				if (octets.Length != 4)
					throw new FormatException($"'{text}' is not an IPv4 address.");
				bytes = octets.Select(o => o == "*" ? (byte)(bHigh ? 255 : 0) : byte.Parse(o)).ToArray();
			}
			else
			{
				IPAddress address = IPAddress.Parse(text);
				if (address.AddressFamily != AddressFamily.InterNetwork && address.AddressFamily != AddressFamily.InterNetworkV6)
					throw new FormatException($"'{text}' is not an IP address.");
				bytes = address.GetAddressBytes();
			}
			if (prefix >= 0)
			{
				if (prefix > bytes.Length * 8)
					throw new FormatException($"/{prefix} is no network of '{text}'.");
				// Bits past the prefix are cleared for the low bound and set for the high one.
				for (int bit = prefix; bit < bytes.Length * 8; bit++)
				{
					byte mask = (byte)(0x80 >> (bit % 8));
					bytes[bit / 8] = (byte)(bHigh ? bytes[bit / 8] | mask : bytes[bit / 8] & ~mask);
				}
			}
			return bytes;
		}

		private static int Compare(byte[] a, byte[] b)
		{
			// Callers pass arrays of equal length; the bytes are in network order, so the first
			// differing byte decides.
			for (int i = 0; i < a.Length; i++)
				if (a[i] != b[i])
					return a[i].CompareTo(b[i]);
			return 0;
		}
	}
}
