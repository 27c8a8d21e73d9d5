/*
 * Turns a week start day and a number of day groups into a WeekStructure layout, then builds one
 * editor view model per day group of that layout. MaxDemand groups get DaySetViewModel editors
 * over a DailyGroupData, and TimeOfUse groups get RangeSetViewModel editors over a RageGroupData.
 * Both kinds are returned as a BestSetViewModel sequence. InitGroup is the full path: it reads
 * DaysSetNumber, calls SetWeekStructure, creates a default group when none is given, and then
 * calls SetDaySetList or SetRangeSetList. SetCalcMethodSetList does the same dispatch for a caller
 * that already has a layout, and NumOfSetsByWeekStructure maps a layout back to a count. All
 * methods are static, hold no shared state and build a new list on every call.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;

namespace FENROBEX.Client.SystemModule.Utils
{
    /// <summary>
    /// This class serves as a tool box to create/deal with daySet, Step, Choice lists
    /// which are required in various places
    /// </summary>
    public static class DayClockAndStepsUtils
    {
        #region Public Methods

        /// <summary>
        /// Builds one RangeSetViewModel per day group of the given week layout, in week order
        /// starting at the layout's first day. An unlisted layout gives an empty list.
        /// </summary>
        public static IEnumerable<BestSetViewModel> SetRangeSetList(WeekStructure weekStructure, RageGroupData rGroup, DataModel _DataModel, TOUMainViewModel touMainVM)
        {
            // A new list is made on every call and the switch only adds to it, so a layout value
            // without a case returns an empty sequence rather than null.
            List<BestSetViewModel> BestSetList = new List<BestSetViewModel>();

            // One variable is reused for every editor; each instance is added to the list right
            // after it is built, so overwriting the variable does not lose earlier editors.
            RangeSetViewModel newRangeSetVM;
            // Each layout adds its editors in the order the days fall in that week, so Sun-start
            // layouts begin with a Sunday group and Mon-start layouts end with Sunday.
            switch (weekStructure)
            {
                //WeekStructure All days
                case WeekStructure.OneSet:
                    // OneSet comes from a count of 0 and SunAllDays from a count of 1 with a
                    // Sunday start; both produce the same single ALL editor, and only
                    // NumOfSetsByWeekStructure tells them apart (7 against 1).
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.ALL, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;
                case WeekStructure.SunAllDays:
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.ALL, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;
                // A Monday start uses MonToSun for the single group, where the Sunday start uses
                // ALL.
                case WeekStructure.MonAllDays:
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.MonToSun, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;

                //WeekStructure Weekday/Weekend
                case WeekStructure.SunWeekdayWeekend:
                    // Index 0 holds the five working days (SunToThu) and index 1 the weekend
                    // (FriToSat); for example, SetWeekStructure(Sun, 2) leads here and gives two
                    // editors.
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.SunToThu, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.FriToSat, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;
                case WeekStructure.MonWeekdayWeekend:
                    // This is the Monday-start counterpart: MonToFri comes first and the SatToSun
                    // weekend is placed last.
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.MonToFri, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.SatToSun, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;

                //WeekStructure Weekday/Sat/Sun
                case WeekStructure.SunWeekdayFriSat:
                    // The Fri and Sat days that shared one FriToSat editor in the two-group layout
                    // get separate single-day editors here, after the SunToThu working-day editor,
                    // for three in all.
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.SunToThu, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Fri, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sat, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;
                case WeekStructure.MonWeekdaySatSun:
                    // Same shape as the Sunday-start three-group case, shifted: MonToFri, then
                    // Sat, then Sun as single-day editors.
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.MonToFri, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sat, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sun, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;

                //WeekStructure Seven Days
                case WeekStructure.SevenDays:
                    // Seven single-day editors from Sun to Sat, so a list index equals the day's
                    // offset from Sunday (0 is Sun, 6 is Sat).
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sun, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Mon, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Tue, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Wed, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Thu, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Fri, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sat, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;
                case WeekStructure.MonSevenDays:

                    // With a Monday start the order becomes Mon to Sun, so index 0 is Monday and
                    // index 6 is Sunday; code that reads the list by position must know which
                    // layout built it.
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Mon, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Tue, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Wed, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Thu, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Fri, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sat, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    newRangeSetVM = new RangeSetViewModel(_DataModel, rGroup, WeekDays.Sun, touMainVM);
                    BestSetList.Add(newRangeSetVM);
                    break;
            }

            // The result is a List exposed as IEnumerable; its count matches the groups of the
            // layout, for example 3 for MonWeekdaySatSun.
            return BestSetList;
        }

        /// <summary>
        /// Same layout-to-editor mapping as SetRangeSetList, but builds DaySetViewModel editors
        /// over a DailyGroupData and passes the editable flag to each one.
        /// </summary>
        public static IEnumerable<BestSetViewModel> SetDaySetList(WeekStructure weekStructure, DailyGroupData group, DataModel dataModel, TOUMainViewModel touMainVM,
            Boolean daySetIsEditable)
        {
            // As in SetRangeSetList, a layout without a case leaves this list empty.
            List<BestSetViewModel> BestSetList = new List<BestSetViewModel>();

            DaySetViewModel daySetVM;
            switch (weekStructure)
            {
                //WeekStructure All days
                case WeekStructure.OneSet:
                    // daySetIsEditable is passed unchanged to every editor, so all editors from
                    // one call share the same editability.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.ALL, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;
                case WeekStructure.SunAllDays:
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.ALL, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;
                case WeekStructure.MonAllDays:
                    // Like the range-set version, a Monday start with one group uses MonToSun,
                    // while the Sunday start uses ALL.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.MonToSun, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;

                //WeekStructure Weekday/Weekend
                case WeekStructure.SunWeekdayWeekend:
                    // SunToThu working days first, then the FriToSat weekend, in the same order as
                    // the range-set editors.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.SunToThu, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.FriToSat, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;
                case WeekStructure.MonWeekdayWeekend:
                    // MonToFri first, then the SatToSun weekend last.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.MonToFri, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.SatToSun, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;

                //WeekStructure Weekday/Sat/Sun
                case WeekStructure.SunWeekdayFriSat:
                    // Three editors for a Sunday start: SunToThu, then Fri and Sat on their own.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.SunToThu, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Fri, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sat, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;
                case WeekStructure.MonWeekdaySatSun:
                    // Three editors for a Monday start: MonToFri, then Sat and Sun on their own.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.MonToFri, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sat, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sun, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;

                //WeekStructure Seven Days
                case WeekStructure.SevenDays:
                    // Sunday-start seven-day order, Sun at index 0 through Sat at index 6.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sun, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Mon, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Tue, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Wed, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Thu, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Fri, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sat, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;
                case WeekStructure.MonSevenDays:

                    // Monday-start seven-day order, Mon at index 0 through Sun at index 6.
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Mon, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Tue, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Wed, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Thu, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Fri, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sat, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    daySetVM = new DaySetViewModel(dataModel, group, WeekDays.Sun, daySetIsEditable, touMainVM);
                    BestSetList.Add(daySetVM);
                    break;
            }
            return BestSetList;
        }

        /// <summary>
        /// Picks the editor kind by charge method: MaxDemand gives day-set editors and TimeOfUse
        /// gives range-set editors. Any other method returns the empty list made here, not null.
        /// </summary>
        public static IEnumerable<BestSetViewModel> SetCalcMethodSetList(WeekStructure weekStructure, BaseGroupData group, DataModel dataModel, TOUMainViewModel parent, ChargeCalcMethEnum calcMeth = ChargeCalcMethEnum.MaxDemand)
        {
            // Starting from an empty list gives a non-null empty sequence for unmatched charge
            // methods, which differs from InitGroup's null for the same case.
            IEnumerable<BestSetViewModel> BestSetList = new List<BestSetViewModel>();
            switch (calcMeth)
            {
                // Day-set editors built through this path are always editable, since true is
                // passed as daySetIsEditable; SetDaySetList has to be called directly to get other
                // editability.
                case ChargeCalcMethEnum.MaxDemand:
                    // The "as" casts give null when group is not of the matching kind, and that
                    // null is passed on to the editor constructors.
                    BestSetList = SetDaySetList(weekStructure, group as DailyGroupData, dataModel, parent, true);
                    break;
                case ChargeCalcMethEnum.TimeOfUse:
                    // No group is created here, unlike InitGroup, so the caller must already hold
                    // the matching group object.
                    BestSetList = SetRangeSetList(weekStructure, group as RageGroupData, dataModel, parent);
                    break;
            }

            return BestSetList;
        }

        /// <summary>
        /// Builds the editors for a group, choosing the week layout from the week start and the
        /// group's DaysSetNumber. Returns null for a charge method other than MaxDemand or
        /// TimeOfUse.
        /// </summary>
        public static IEnumerable<BestSetViewModel> InitGroup(ChargeCalcMethEnum calcMeth, DayType weekStartsAt, DataModel dataModel, TOUMainViewModel parent, BaseGroupData groupData)
        {
            // A null groupData starts from the default set count and reaches the later null
            // branches, which create a new group.
            var noOfDaySets = 0;
            // wStructure is assigned on both branches below before the switch reads it.
            WeekStructure wStructure;
            // When groupData is null the count stays 0, so SetWeekStructure returns OneSet and the
            // result is one ALL editor whatever the start day.
            if (groupData != null)
            {
                // The count is read twice, here and in the next call, and both reads give the same
                // value; for example, 3 with weekStartsAt Mon gives MonWeekdaySatSun and three
                // editors.
                noOfDaySets = (int)groupData.DaysSetNumber;
                wStructure = SetWeekStructure(weekStartsAt, (int)groupData.DaysSetNumber);
            }
            else
                wStructure = SetWeekStructure(weekStartsAt, noOfDaySets);

            switch (calcMeth)
            {
                case ChargeCalcMethEnum.MaxDemand:
                    // The replacement group is built with the same count of 0 that chose the
                    // OneSet layout above, so the group and the editor list agree.
                    if (groupData == null)
                    {
                        // A new daily group takes the billing week start day from the
                        // configuration, not weekStartsAt.
                        groupData = new DailyGroupData(noOfDaySets, dataModel.Configuration.GetBillingWeekStartDay());
                    }
                    // Any group created above is not returned; the caller receives only the editor
                    // list built over it.
                    return SetDaySetList(wStructure, groupData as DailyGroupData, dataModel, parent, true);

                case ChargeCalcMethEnum.TimeOfUse:
                    if (groupData == null)
                    {
                        // A new range group is built from the count alone, with no week start day,
                        // unlike the daily group.
                        groupData = new RageGroupData(noOfDaySets);
                    }
                    return SetRangeSetList(wStructure, groupData as RageGroupData, dataModel, parent);

                default:
                    // Callers must check for null here, because SetCalcMethodSetList returns an
                    // empty list for the same unmatched charge methods.
                    return null;
            }
        }

        /// <summary>
        /// Maps a week start and group count to a layout. Only 0, 1, 2, 3 and 7 are recognised; any
        /// other count, such as 5, falls back to OneSet. Any start other than Sun is treated as
        /// Monday.
        /// </summary>
        public static WeekStructure SetWeekStructure(DayType weekStartsAt, int daysSetNumber)
        {
            // Only an exact Sun value takes this branch; Mon and every other DayType value fall to
            // the Monday-start switch.
            if (weekStartsAt == DayType.Sun)
                switch (daysSetNumber)
                {
                    // A count of 0 gives OneSet in both branches, so that layout does not depend
                    // on the start day; for example, SetWeekStructure(Sun, 2) instead returns
                    // SunWeekdayWeekend.
                    case 0:
                        return WeekStructure.OneSet;
                    case 1:
                        return WeekStructure.SunAllDays;
                    case 2:
                        return WeekStructure.SunWeekdayWeekend;
                    case 3:
                        return WeekStructure.SunWeekdayFriSat;
                    // SevenDays is the Sunday-start seven-day layout even though its name has no
                    // Sun prefix; its Monday counterpart is MonSevenDays.
                    case 7:
                        return WeekStructure.SevenDays;
                    default:
                        return WeekStructure.OneSet;
                }
            else
                switch (daysSetNumber)
                {
                    // Same mapping as the Sunday branch, with the Mon-prefixed layouts for counts
                    // 1, 2, 3 and 7.
                    case 0:
                        return WeekStructure.OneSet;
                    case 1:
                        return WeekStructure.MonAllDays;
                    case 2:
                        return WeekStructure.MonWeekdayWeekend;
                    case 3:
                        return WeekStructure.MonWeekdaySatSun;
                    case 7:
                        return WeekStructure.MonSevenDays;
                    default:
                        return WeekStructure.OneSet;
                }
        }

        /// <summary>
        /// Inverse of SetWeekStructure for the group count. OneSet and the seven-day layouts all
        /// return 7, so OneSet does not map back to 0.
        /// </summary>
        public static int NumOfSetsByWeekStructure(WeekStructure weekStructure)
        {
            // Counts 1, 2, 3 and 7 come back unchanged after SetWeekStructure followed by this
            // method; for example, SetWeekStructure(Mon, 3) gives MonWeekdaySatSun, which maps
            // back to 3, while a count of 5 becomes OneSet and then 7.
            switch (weekStructure)
            {
                case WeekStructure.SunAllDays:
                case WeekStructure.MonAllDays:
                    return 1;
                case WeekStructure.SunWeekdayWeekend:
                case WeekStructure.MonWeekdayWeekend:
                    return 2;
                case WeekStructure.SunWeekdayFriSat:
                case WeekStructure.MonWeekdaySatSun:
                    return 3;
                // The default covers OneSet, SevenDays, MonSevenDays and any other value, so an
                // unmatched layout also reports 7 groups.
                default:
                    return 7;
            }
        }

        #endregion Public Methods

    }
}
