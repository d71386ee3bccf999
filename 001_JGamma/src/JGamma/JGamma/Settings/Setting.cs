/*
 * Saves settings to a file as JSON and loads them back. Save returns false and Load returns null
 * on a blank path, a missing file for Load, or an exception, which is first shown in a warning
 * box. HotkeySetting keeps each modifier as a separate flag and combines them into ModifierKeys on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Input;

namespace JGamma.Settings
{
	public class HotkeySetting( bool ctrl, bool alt, bool win, bool shift, Key key )
	{
		public bool Ctrl { get; set; } = ctrl;

		public bool Alt { get; set; } = alt;

		public bool Win { get; set; } = win;

		public bool Shift { get; set; } = shift;

		/// <summary>
		/// This is computed from the flags, so JsonIgnore keeps it out of the JSON; Ctrl plus Shift
		/// gives Control | Shift.
		/// </summary>
		[JsonIgnore]
		public ModifierKeys ModifierKeys => ( Alt ? ModifierKeys.Alt : 0 ) |
											( Shift ? ModifierKeys.Shift : 0 ) |
											( Ctrl ? ModifierKeys.Control : 0 ) |
											( Win ? ModifierKeys.Windows : 0 );

		public Key Key { get; set; } = key;
	}

	public class Setting
	{
		public static bool Save( string file, Setting setting )
		{
			if ( string.IsNullOrWhiteSpace( file ) )
			{
				return false;
			}
			try
			{
				File.WriteAllText( file, JsonSerializer.Serialize( setting ) );
				return true;
			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message, "JGamma", MessageBoxButton.OK, MessageBoxImage.Warning );
				return false;
			}
		}

		public static Setting? Load( string file )
		{
			if ( string.IsNullOrWhiteSpace( file ) || !File.Exists( file ) )
			{
				return null;
			}
			try
			{
				// Deserialize returns null when the file holds the JSON literal null, so callers
				// get null here too.
				return JsonSerializer.Deserialize<Setting>( File.ReadAllText( file ) );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message, "JGamma", MessageBoxButton.OK, MessageBoxImage.Warning );
				return null;
			}
		}

		public int[] SelectedDisplayer { get; set; } = [];

		public GammaSetting Current { get; set; } = new( "", 50, 50, 1, null );

		public List<GammaSetting> Preset { get; set; } = [];
	}
}
