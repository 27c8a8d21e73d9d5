/*
 * Reads or writes parts of the chart's state through one IPersistBase, with isSaving choosing the
 * direction: a key/value string table, the palette, the extension collection, and the commands,
 * bars and frame. On load, the frame method rebuilds the commands and both toolbars after the
 * objects are read. Two helpers clear one attribute across series, point and global attributes,
 * and gather axes from every pane.
 */
using System;
using System.Collections;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public partial class Chart
	{
		/// <summary>
		/// The stream holds a presence flag, then Key/Value pairs closed by an empty Key.
		/// </summary>
		private void SerializeStringTable(bool isSaving, Internal.IPersistBase persist)
		{
			bool hasStrings = cache != null;
			// On load this flag receives the stored value, so a chart saved without a table
			// returns here.
			persist.Serialize("StringTable", ref hasStrings, false);
			if (!hasStrings)
			{
				return;
			}

			if (isSaving)
			{
				string text;
				foreach (string key in cache.Keys)
				{
					text = key;
					persist.Serialize("Key", ref text);
					text = (string)cache[(object)key];
					persist.Serialize("Value", ref text);
				}
				// This empty Key is the terminator that the load loop stops on.
				text = string.Empty;
				persist.Serialize("Key", ref text);
				return;
			}

			string value = string.Empty;
			string name = string.Empty;
			while (true)
			{
				persist.Serialize("Key", ref name);
				if ((name == null) || (name.Length == 0))
				{
					return;
				}
				persist.Serialize("Value", ref value);
				// Loaded pairs go through SetMessageText rather than straight into cache.
				SetMessageText(name, value);
			}
		}

		private void SerializePalette(bool isSaving, Internal.IPersistBase persist, bool byName)
		{
			if (byName)
			{
				string paletteName = activePalette.Name;
				// The "Default" palette is not written; on load a null name falls back to
				// "Default".
				if (isSaving && (paletteName == "Default"))
				{
					return;
				}
				persist.Serialize("Palette", ref paletteName);
				if (isSaving)
				{
					return;
				}
				if (paletteName == null)
				{
					paletteName = "Default";
				}
				activePalette = new Internal.Palette(paletteName);
				return;
			}

			// On load a fresh Palette is passed in instead of the current one, and the returned
			// object replaces activePalette.
			if (!isSaving)
			{
				activePalette = new Internal.Palette();
			}
			activePalette = (Internal.Palette)persist.Serialize("Palette", activePalette, null, ObjFlags.None);
		}

		private void SerializeExtensions(bool isSaving, Internal.IPersistBase persist, bool useExtensionFactory)
		{
			if (isSaving)
			{
				persist.Serialize("Extensions", extensions, "ExtensionCollection", ObjFlags.None);
				return;
			}

			EventHandler previousDelegate = null;
			bool restoreDelegate = false;
			// While Extensions are read, persist creates objects through the collection's
			// OnCreateSerializedObject, which is handed the previous delegate; that delegate is
			// put back afterwards.
			if (useExtensionFactory && (extensions != null))
			{
				previousDelegate = persist.CreateObjectDelegate;
				restoreDelegate = true;
				extensions.CreateObjectDelegate = previousDelegate;
				persist.CreateObjectDelegate = new EventHandler(extensions.OnCreateSerializedObject);
			}
			else
			{
				// Without the factory, the ExtensionsChanged flag is applied before the collection
				// is replaced.
				ApplyUpdateFlags(ChartEventKind.ExtensionsChanged);
			}

			extensions = (ExtensionCollection)persist.Serialize("Extensions", extensions, "ExtensionCollection", ObjFlags.None);
			if (restoreDelegate)
			{
				persist.CreateObjectDelegate = previousDelegate;
			}
		}

		private void SerializeFrameAndBars(bool isSaving, Internal.IPersistBase persist, bool adornmentsOnly)
		{
			if (!adornmentsOnly)
			{
				// The old reference lets EnsureCommands learn whether a new collection instance
				// was read.
				CommandCollection previousCommands = commands;
				commands = (CommandCollection)persist.Serialize(null, commands, "CommandCollection", ObjFlags.None);
				if ((!isSaving) && (commands != null))
				{
					EnsureCommands(true, previousCommands != commands, true);
				}
			}

			toolBar = (ToolBar)persist.Serialize("ToolBar", toolBar, "ToolBar", ObjFlags.None);
			menuBar = (ToolBar)persist.Serialize("MenuBar", menuBar, "ToolBar", ObjFlags.None);
			legendBox = (LegendBox)persist.Serialize("LegendBox", legendBox, "LegendBox", ObjFlags.None);
			dataGrid = (DataGrid)persist.Serialize("DataGrid", dataGrid, "DataGrid", ObjFlags.None);

			if (adornmentsOnly)
			{
				if (isSaving)
				{
					persist.Serialize("Border", frame.Border, null, ObjFlags.Adornment);
					persist.Serialize("Background", frame.Background, null, ObjFlags.Adornment);
				}
				else
				{
					IAdornment adornment = (IAdornment)persist.Serialize("Border", frame.Border, null, ObjFlags.Adornment);
					// A null result replaces the current Border only when bit 1 of persist.Flags
					// is clear; with Flags = 1 and nothing read, the existing Border stays.
					if ((adornment != null) || (((int)persist.Flags & 1) == 0))
					{
						frame.Border = adornment;
					}

					adornment = (IAdornment)persist.Serialize("Background", frame.Background, null, ObjFlags.Adornment);
					if ((adornment != null) || (((int)persist.Flags & 1) == 0))
					{
						frame.Background = adornment;
					}

					// Bars read above are attached here, because the frame itself is not reloaded
					// in this mode.
					ApplyDockableBar(toolBar);
					ApplyDockableBar(menuBar);
					ApplyDockableBar(legendBox);
					ApplyDockableBar(dataGrid);
				}
			}
			else
			{
				if (!isSaving)
				{
					// The frame is cleared before being read whole.
					ClearFrame(false);
				}
				frame = (Internal.DockableFrame)persist.Serialize(null, frame, null, ObjFlags.None);
			}

			if (!isSaving)
			{
				// After any load the commands are ensured and both bars rebuilt from them, with
				// true marking the menu bar.
				EnsureCommands(false, false, false);
				ToolBarBuilder.BuildToolBar(commands, toolBar, false, InteractiveImage);
				ToolBarBuilder.BuildToolBar(commands, menuBar, true, InteractiveImage);
			}
		}

		private void ApplyDockableBar(IDockableBar bar)
		{
			if (bar == null)
			{
				return;
			}
			if (bar.Frame != null)
			{
				// Assigning Visible to itself runs the property setter again for a bar already in
				// a frame.
				bar.Visible = bar.Visible;
			}
			else
			{
				AddDockableBar(bar);
			}
		}

		/// <summary>
		/// Removes a programmatically set attribute from the series, the points and the
		/// global attributes of the Chart.
		/// </summary>
		/// <param name="code">The attribute to clear.</param>
		/// <returns>
		/// True if there are neither series nor point attributes and no conditional attributes remain.
		/// </returns>
		internal bool ClearAttribute(AttributeCode code)
		{
			if (seriesAttributes != null)
			{
				seriesAttributes.ClearAttribute(code);
			}
			if (pointAttributes != null)
			{
				pointAttributes.ClearAttribute(code);
			}
			// Clears this code's bit in the global multi-attribute mask.
			globalAttributes.MultiMask &= ~AttributesBase.AttributeCodeToMultiFlag(code);
			// False while either collection exists, even when clearing left it empty.
			if ((pointAttributes != null) || (seriesAttributes != null))
			{
				return false;
			}
			if (conditionalAttributes == null)
			{
				return true;
			}
			return conditionalAttributes.Count == 0;
		}

		internal Axis[] GetAllAxes(bool includeAxesX)
		{
			// Each pane's axes come in pane order, followed by axesX when requested.
			ArrayList axes = new ArrayList();
			foreach (Pane pane in panes)
			{
				axes.AddRange(pane.Axes);
			}
			if (includeAxesX)
			{
				axes.AddRange(axesX);
			}
			Axis[] result = new Axis[axes.Count];
			axes.CopyTo(result);
			return result;
		}
	}
}
