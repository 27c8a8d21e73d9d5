/*
 * Common contract for overview elements, each reporting its OverviewElementType and toolbar
 * location. Elements add and remove components, copy definitions from another element, clone
 * themselves, search, report unsaved changes and release resources through CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public interface IOverviewElement
    {
		void CleanUp();

		OverviewElementType ElementType { get; }

		string ToolTip { get; set; }

		bool IsAllowedByLicense { get; set; }

		IOverviewElement Clone();

		void AddComponents(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop = false);

		void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args = null);

		void CleanMapFromComponents();

		ToolBarLocation Location { get; }

		/// <summary>
		/// By default copied components are not centered and a shadow copy of them is provided.
		/// </summary>
		void CopyDefinitions(IOverviewElement overviewElement, bool centerComponents = false, bool provideShadowCopyOfComponents = true);

		void TrySearch(string searchCriteria);

		bool HasChanges();
	}
}
