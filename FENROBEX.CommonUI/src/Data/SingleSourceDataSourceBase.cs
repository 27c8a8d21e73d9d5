/*
 * Base for a chart data source tied to one server URL and one component ID, carrying color,
 * visibility and a status. Setting Status always raises VisualStateUpdatedEvent. SetColor and
 * SetIsVisible raise it only on request, each with args that flag which aspect changed. Equals and
 * GetHashCode rest on server URL and component ID alone. The == operator also demands identical
 * runtime types.
 */
using System;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
   public abstract class SingleSourceDataSourceBase : IEquatable<SingleSourceDataSourceBase>, IDataSourceBase, ICloneable
   {
      /// <summary>
      /// A backing field lets the Status setter raise the event; constructors write the field
      /// directly and raise nothing.
      /// </summary>
      protected FENROBEX.Data.Common.PQZStatus _status;
      public abstract object Clone();

      public SingleSourceDataSourceBase(string serverURL, System.Guid compID, System.Windows.Media.Color? color = null, bool isVisible = true)
      {
         ServerURL = serverURL;
         ComponentID = compID;
         Color = color;
         IsVisible = isVisible;
         // New sources start as applicable.
         _status = FENROBEX.Data.Common.PQZStatus.StatusApplicable;
      }

      protected SingleSourceDataSourceBase(SingleSourceDataSourceBase other)
      {
         ServerURL = other.ServerURL;
         ComponentID = other.ComponentID;
         Color = other.Color;
         IsVisible = other.IsVisible;
         // Copying goes through the field, so it raises no event, and subscribers of the source
         // are not carried over.
         _status = other.Status;
      }

      public SingleSourceDataSourceBase()
      {
         _status = FENROBEX.Data.Common.PQZStatus.StatusApplicable;
      }

      public string ServerURL { get; private set; }
      public System.Guid ComponentID { get; set; }
      public FENROBEX.Data.Common.PQZStatus Status
      {
         get { return _status; }
         set
         {
            _status = value;
            // Raised on every set, even when the value is unchanged. Only the last flag is set
            // here, whereas SetColor sets the first and SetIsVisible the second.
            var args = new ChartDataVisualStateUpdatedEventArgs(DataVisualStateUpdatedEventSender.None, false, false, true);
            RaiseVisualStateUpdatedEvent(args);
         }
      }
      public System.Windows.Media.Color? Color
      {
         get;
         set;
      }

      public bool IsVisible
      {
         get;
         set;
      }

      public static bool operator ==(SingleSourceDataSourceBase P1, SingleSourceDataSourceBase P2)
      {
         // The same reference, including two nulls, is equal, and a single null is not. Different
         // runtime types never compare equal, even with matching URL and component.
         if (object.ReferenceEquals(P1, P2)) return true;

         if (((object)P1 == null) || ((object)P2 == null)) return false;

         if (!P1.GetType().Equals(P2.GetType())) return false;

         // With both operands typed as the base class, this binds to the non-virtual
         // Equals(SingleSourceDataSourceBase). So == compares type, URL and component only, not a
         // subclass's parameter or quantity.
         return P1.Equals(P2);

      }

      public static bool operator !=(SingleSourceDataSourceBase P1, SingleSourceDataSourceBase P2)
      {
         return !(P1 == P2);
      }

      public System.Windows.Media.Color? GetColor()
      {
         return Color;
      }
      public void SetColor(System.Windows.Media.Color? color,
         DataVisualStateUpdatedEventSender source = DataVisualStateUpdatedEventSender.None, bool raiseVisualStateUpdatedEvent = false)
      {
         // The color changes silently unless raiseVisualStateUpdatedEvent is true, in which case
         // the given source is passed in the args.
         Color = color;

         if (raiseVisualStateUpdatedEvent)
         {
            var args = new ChartDataVisualStateUpdatedEventArgs(source, true, false, false);
            RaiseVisualStateUpdatedEvent(args);
         }
      }
      public void SetIsVisible(bool isVisible,
         DataVisualStateUpdatedEventSender source = DataVisualStateUpdatedEventSender.None, bool raiseVisualStateUpdatedEvent = false)
      {
         IsVisible = isVisible;

         if (raiseVisualStateUpdatedEvent)
         {
            var args = new ChartDataVisualStateUpdatedEventArgs(source, false, true, false);
            RaiseVisualStateUpdatedEvent(args);
         }
      }

      public event VisualStateUpdated VisualStateUpdatedEvent;

      protected void RaiseVisualStateUpdatedEvent(ChartDataVisualStateUpdatedEventArgs args)
      {
         // With no subscribers, raising does nothing.
         if (VisualStateUpdatedEvent != null)
         {
            VisualStateUpdatedEvent(this, args);
         }
      }

      public override bool Equals(Object obj)
      {
         var o = obj as SingleSourceDataSourceBase;
         if (o == null) return false;
         return Equals(o);
      }

      public bool Equals(SingleSourceDataSourceBase other)
      {
         // A null ServerURL makes the result false. other must be non-null, since its members are
         // read without a check.
         if (ServerURL == null) return false;
         if (!ServerURL.Equals(other.ServerURL)) return false;
         if (!ComponentID.Equals(other.ComponentID)) return false;
         return true;
      }

      public override int GetHashCode()
      {
         // ServerURL must be non-null here, or the call throws.
         return ServerURL.GetHashCode() ^ ComponentID.GetHashCode();
      }
   }
}
