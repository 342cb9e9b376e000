/*
 * Serializable tile data. Json.NET with JsonSubtypes reads an object as MacroTile when it has a
 * Macros property, otherwise as a plain Tile.
 */
using System;
using System.Collections.Generic;
using Veltelio;
using Newtonsoft.Json;
using JsonSubTypes;

namespace EvneRex
{
	[Serializable]
	[JsonConverter(typeof(JsonSubtypes))]
	[JsonSubtypes.KnownSubTypeWithPropertyAttribute(typeof(MacroTile), "Macros")]
	public class Tile
	{
		public TileType TileType { get; set; }
		public Guid? ZoneId { get; set; }
		public Guid Id { get; set; }
		public string Title { get; set; }
	}

	public class MacroTile : Tile
	{
		/// <summary>
		/// Fixes the tile type to UserDefinedMacro and starts with an empty macro list of capacity
		/// 9.
		/// </summary>
		public MacroTile()
		{
			this.TileType = TileType.UserDefinedMacro;
			Macros = new List<MacroControllerObjectAction>(9);
		}
		public List<MacroControllerObjectAction> Macros { get; set; }
	}
}
