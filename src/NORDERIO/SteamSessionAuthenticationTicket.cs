/*
 * Carries one Steam session ticket: a 1024-byte buffer, its used length, handle and hex text.
 */
using Steamworks;

namespace NORDERIO
{
	public class SteamSessionAuthenticationTicket
	{
		#region Properties

		public byte[] SessionTicket = new byte[1024];
		public string ServerHexTicket = string.Empty;
		public HAuthTicket AuthenticationTicket;
		public uint TicketLenght;

		#endregion
	}
}
