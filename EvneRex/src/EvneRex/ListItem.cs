/*
 * Plain data for one list row: identity, optional zone, title, subtitle, and selection and arrow
 * flags.
 */
using System;

namespace EvneRex
{
	public class ListItem
	{
		public int ItemType { get; set; }
		public Guid? ZoneId { get; set; }
		public Guid Id { get; set; }
		public string Title { get; set; }
		public string Subtitle { get; set; }
		public bool IsSelected { get; set; }
		public bool IsArrowVisible { get; set; }
	}
}
