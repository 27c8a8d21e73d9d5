/*
 * Prism event carrying plain EventArgs, so it signals without any payload data.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class AraisePopUpDragableAreaEvent : CompositePresentationEvent<EventArgs> { }

}
