/*
 * Data holder for one radio channel; SetupSonos copies its Id, Name, Url, Image and ChannelNo into
 * media channel entries.
 */
using System;
namespace Veltelio
{
	/// <summary>
	/// Radio channel.
	/// </summary>
	public class RadioChannel
	{
		public Guid Id { get; set; }
		public String Name { get; set; }
		public String FullName { get; set; }
		public String Image { get; set; }
		public String FullImageUrl { get; set; }
		public String Url { get; set; }
		public Int32 ChannelNo { get; set; }
	}
}
