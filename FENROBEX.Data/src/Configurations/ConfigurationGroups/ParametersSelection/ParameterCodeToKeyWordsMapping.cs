/*
 * Turns a parameter group code into the keyword combinations for that group: an outer list whose
 * inner lists each hold one, two or three keyword strings. The only entry point is a static method
 * that switches on the group code and appends inner lists in a fixed order, built from the private
 * string constants. For the GB200M, B200Current and B200 power and harmonics groups, the two
 * optional flags add further entries for B3SEC and B10MIN. Some recognised groups yield an empty
 * list, and any other code throws. No state is kept between calls, so calls can be made in any
 * order.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection
{
   /// <summary>
   /// Holds no instance state. Callers only ever see the keyword text inside the lists returned by
   /// the conversion method; the constants themselves stay private.
   /// </summary>
   public class ParameterCodeToKeyWordsMapping
    {
        /// <summary>
        /// These strings are the exact text placed in the returned lists, so changing a value
        /// changes every combination that uses it. BCYC and BHCYC are the second or last element of
        /// every pair or triple built for the CBC groups.
        /// </summary>
        private const string BHCYC = "BHCYC";
        private const string BCYC = "BCYC";
        private const string FREQ = "FREQ";
        private const string B10SEC = "B10SEC";
        private const string WAVE = "WAVE";

        /// <summary>
        /// MULTI, HRMS and HRMSPER are only used in three-element lists. MULTI always comes first,
        /// then HRMS or HRMSPER, then a time-base keyword.
        /// </summary>
        private const string MULTI = "MULTI";
        private const string HRMS = "HRMS";
        private const string HRMSPER = "HRMSPER";

        /// <summary>
        /// These four base power keywords are paired with BCYC or BHCYC in CBCFundHarmoPow, and
        /// with B200MS, B3SEC or B10MIN in B200FundHarmoPow. They always come first in their pair,
        /// and APPPWR is also used by CBCFundamentalOnlyPow.
        /// </summary>
        private const string ACTPWR = "ACTPWR";
        private const string REAPWR = "REAPWR";
        private const string APPPWR = "APPPWR";
        private const string CORAPPPWR = "CORAPPPWR";

        /// <summary>
        /// These H-suffixed keywords are only used by CBCHarmonicsOnlyPow and B200HarmonicsOnlyPow,
        /// in the same four-keyword order as the base power set.
        /// </summary>
        private const string ACTPWRH = "ACTPWRH";
        private const string REAPWRH = "REAPWRH";
        private const string APPPWRH = "APPPWRH";
        private const string CORAPPPWRH = "CORAPPPWRH";

        /// <summary>
        /// These F-suffixed keywords are used by CBCFundamentalOnlyPow and B200FundOnlyPow, again
        /// as the first element of a two-element list.
        /// </summary>
        private const string ACTPWRF = "ACTPWRF";
        private const string REAPWRF = "REAPWRF";
        private const string APPPWRF = "APPPWRF";
        private const string CORAPPPWRF = "CORAPPPWRF";

        /// <summary>
        /// Time-base keywords. In every B200 group except B2003Sec and B20010Min, B200MS entries
        /// are always emitted, while B3SEC and B10MIN entries appear only when the matching flag is
        /// true.
        /// </summary>
        private const string B200MS = "B200MS";
        private const string B3SEC = "B3SEC";
        private const string B10MIN = "B10MIN";

        /// <summary>
        /// UI and FEEDER are only used by B200Current, always after the time-base keyword and in
        /// the order UI then FEEDER.
        /// </summary>
        private const string UI = "UI";
        private const string FEEDER = "FEEDER";

        #region Methods

        /// <summary>
        /// Convert a parameter group code into a collection of keywords as List<List<string>>.
        /// </summary>
        /// <param name="paramCode">The Group code to convert.</param>
        /// <param name="doB3SecOn">Whether the Beta 3 sec is on. If true, then 200ms and 3s will be incorporated in the collection, otherwise only 200ms.</param>
        /// <param name="doB10MinOn">Whether the Beta 10 min is on. If true, then the 10min will be incorproated in the collection.</param>
        /// <returns>A collection of keywords as List<List<string>>.</returns>
        public static List<List<string>> ConvertParameterCodeToKeyWords(ParameterGroupTypeEnum paramCode, bool? doB3SecOn = null, bool? doB10MinOn = null)
        {
            // A new outer list is built on every call, so a caller can change the result without
            // affecting later calls. It stays empty for the groups that simply break at the end of
            // the switch.
            var listToReturn = new List<List<string>>();

            // Each case appends entries in a fixed sequence, so the position of an inner list in
            // the result depends only on the group code and the flags. The six CBC cases and
            // GCyByCy never read the flags.
            switch (paramCode)
            {
                // Yields three entries in this order: [BHCYC], [BCYC], [FREQ, B10SEC]. The two
                // single-keyword entries are wrapped by the helper method, and the last one is
                // built by hand because it holds two keywords.
                case ParameterGroupTypeEnum.GCyByCy:
                    listToReturn.Add(CreateKeywordAsAString(BHCYC));
                    listToReturn.Add(CreateKeywordAsAString(BCYC));

                    // ... and FREQ with B10SEC.
                    var FreqB10SecList = new List<string>();
                    FreqB10SecList.Add(FREQ);
                    FreqB10SecList.Add(B10SEC);
                    listToReturn.Add(FreqB10SecList);
                    break;
                // Yields two pairs, WAVE first in both: [WAVE, BCYC] then [WAVE, BHCYC]. This is
                // the reverse cycle-keyword order from GCyByCy, which puts BHCYC first.
                case ParameterGroupTypeEnum.CBCWavCrestFactor:
                    var WaveBCycList = new List<string>();
                    WaveBCycList.Add(WAVE);
                    WaveBCycList.Add(BCYC);
                    listToReturn.Add(WaveBCycList);

                    var WaveBhCycList = new List<string>();
                    WaveBhCycList.Add(WAVE);
                    WaveBhCycList.Add(BHCYC);
                    listToReturn.Add(WaveBhCycList);
                    break;
                // Yields four triples, each HRMS keyword running through BCYC then BHCYC:
                // HRMS-BCYC, HRMS-BHCYC, HRMSPER-BCYC, HRMSPER-BHCYC, each led by MULTI.
                case ParameterGroupTypeEnum.CBCVoltCurrentHar:
                    // MULTI, HRMS, BCYC.
                    var multiHrmsBCycList = new List<string>();
                    // Every inner list is a new List instance, so later changes to one entry never
                    // show up in another.
                    multiHrmsBCycList.Add(MULTI);
                    multiHrmsBCycList.Add(HRMS);
                    multiHrmsBCycList.Add(BCYC);
                    listToReturn.Add(multiHrmsBCycList);
                    // MULTI, HRMS, BHCYC.
                    var multiHrmsBhCyc = new List<string>();
                    multiHrmsBhCyc.Add(MULTI);
                    multiHrmsBhCyc.Add(HRMS);
                    multiHrmsBhCyc.Add(BHCYC);
                    listToReturn.Add(multiHrmsBhCyc);
                    // MULTI, HRMSPER, BCYC
                    var multiHrmsPerBCyc = new List<string>();
                    multiHrmsPerBCyc.Add(MULTI);
                    multiHrmsPerBCyc.Add(HRMSPER);
                    multiHrmsPerBCyc.Add(BCYC);
                    listToReturn.Add(multiHrmsPerBCyc);
                    // MULTI, HRMSPER, BHCYC
                    var multiHrmsPerBhCyc = new List<string>();
                    multiHrmsPerBhCyc.Add(MULTI);
                    multiHrmsPerBhCyc.Add(HRMSPER);
                    multiHrmsPerBhCyc.Add(BHCYC);
                    listToReturn.Add(multiHrmsPerBhCyc);
                    break;
                // Yields eight pairs. The four base power keywords (ACTPWR, REAPWR, APPPWR,
                // CORAPPPWR) come with BCYC first, then the same four with BHCYC. The flags are
                // not consulted, so the count is always eight.
                case ParameterGroupTypeEnum.CBCFundHarmoPow:
                    // ACTPWR, BCYC
                    var actPwrBCycList = new List<string>();
                    actPwrBCycList.Add(ACTPWR);
                    actPwrBCycList.Add(BCYC);
                    listToReturn.Add(actPwrBCycList);
                    // REAPWR, BCYC
                    var reaPwrBCycList = new List<string>();
                    reaPwrBCycList.Add(REAPWR);
                    reaPwrBCycList.Add(BCYC);
                    listToReturn.Add(reaPwrBCycList);
                    // APPPWR, BCYC
                    var appPwrBCycList = new List<string>();
                    appPwrBCycList.Add(APPPWR);
                    appPwrBCycList.Add(BCYC);
                    listToReturn.Add(appPwrBCycList);
                    // CORAPPPWR, BCYC, 
                    var corappPwrBCycList = new List<string>();
                    corappPwrBCycList.Add(CORAPPPWR);
                    corappPwrBCycList.Add(BCYC);
                    listToReturn.Add(corappPwrBCycList);

                    // ACTPWR, BHCYC
                    var actPwrBchCycList = new List<string>();
                    actPwrBchCycList.Add(ACTPWR);
                    actPwrBchCycList.Add(BHCYC);
                    listToReturn.Add(actPwrBchCycList);
                    // REAPWR, BHCYC
                    var reaPwrBchCycList = new List<string>();
                    reaPwrBchCycList.Add(REAPWR);
                    reaPwrBchCycList.Add(BHCYC);
                    listToReturn.Add(reaPwrBchCycList);
                    // APPPWR, BHCYC
                    var appPwrBchCycList = new List<string>();
                    appPwrBchCycList.Add(APPPWR);
                    appPwrBchCycList.Add(BHCYC);
                    listToReturn.Add(appPwrBchCycList);
                    // CORAPPPWR, BHCYC
                    var corappPwrBchCycList = new List<string>();
                    corappPwrBchCycList.Add(CORAPPPWR);
                    corappPwrBchCycList.Add(BHCYC);
                    listToReturn.Add(corappPwrBchCycList);
                    break;
                // Same layout as CBCFundHarmoPow but with the H-suffixed keywords: four pairs with
                // BCYC, then four with BHCYC, for eight entries in all.
                case ParameterGroupTypeEnum.CBCHarmonicsOnlyPow:
                    // ACTPWRH, BCYC 
                    var actPwrHBCycList = new List<string>();
                    actPwrHBCycList.Add(ACTPWRH);
                    actPwrHBCycList.Add(BCYC);
                    listToReturn.Add(actPwrHBCycList);
                    // REAPWRH, BCYC
                    var reaPwrHBCycList = new List<string>();
                    reaPwrHBCycList.Add(REAPWRH);
                    reaPwrHBCycList.Add(BCYC);
                    listToReturn.Add(reaPwrHBCycList);
                    // APPPWRH, BCYC
                    var appPwrHBCycList = new List<string>();
                    appPwrHBCycList.Add(APPPWRH);
                    appPwrHBCycList.Add(BCYC);
                    listToReturn.Add(appPwrHBCycList);
                    // CORAPPPWRH, BCYC
                    var corappPwrHBCycList = new List<string>();
                    corappPwrHBCycList.Add(CORAPPPWRH);
                    corappPwrHBCycList.Add(BCYC);
                    listToReturn.Add(corappPwrHBCycList);

                    // ACTPWRH, BHCYC
                    var actPwrHBchCycList = new List<string>();
                    actPwrHBchCycList.Add(ACTPWRH);
                    actPwrHBchCycList.Add(BHCYC);
                    listToReturn.Add(actPwrHBchCycList);
                    // REAPWRH, BHCYC
                    var reaPwrHBchCycList = new List<string>();
                    reaPwrHBchCycList.Add(REAPWRH);
                    reaPwrHBchCycList.Add(BHCYC);
                    listToReturn.Add(reaPwrHBchCycList);
                    // APPPWRH, BHCYC
                    var appPwrHBchCycList = new List<string>();
                    appPwrHBchCycList.Add(APPPWRH);
                    appPwrHBchCycList.Add(BHCYC);
                    listToReturn.Add(appPwrHBchCycList);
                    // CORAPPPWRH, BHCYC
                    var corappPwrHBchCycList = new List<string>();
                    corappPwrHBchCycList.Add(CORAPPPWRH);
                    corappPwrHBchCycList.Add(BHCYC);
                    listToReturn.Add(corappPwrHBchCycList);
                    break;
                // Same eight-pair layout as the other CBC power groups. The power keywords for
                // each pair are as listed in the comments above each block, first with BCYC and
                // then with BHCYC.
                case ParameterGroupTypeEnum.CBCFundamentalOnlyPow:
                    // ACTPWRF, BCYC 
                    var actPwrFBCycList = new List<string>();
                    actPwrFBCycList.Add(ACTPWRF);
                    actPwrFBCycList.Add(BCYC);
                    listToReturn.Add(actPwrFBCycList);
                    // REAPWRF, BCYC
                    var reaPwrFBCycList = new List<string>();
                    reaPwrFBCycList.Add(REAPWRF);
                    reaPwrFBCycList.Add(BCYC);
                    listToReturn.Add(reaPwrFBCycList);
                    // APPPWR, BCYC
                    var appPwrFBCycList = new List<string>();
                    appPwrFBCycList.Add(APPPWR);
                    appPwrFBCycList.Add(BCYC);
                    listToReturn.Add(appPwrFBCycList);
                    // CORAPPPWRF, BCYC
                    var corappPwrFBCycList = new List<string>();
                    corappPwrFBCycList.Add(CORAPPPWRF);
                    corappPwrFBCycList.Add(BCYC);
                    listToReturn.Add(corappPwrFBCycList);

                    // ACTPWRF, BHCYC
                    var actPwrFBchCycList = new List<string>();
                    actPwrFBchCycList.Add(ACTPWRF);
                    actPwrFBchCycList.Add(BHCYC);
                    listToReturn.Add(actPwrFBchCycList);
                    // REAPWRF, BHCYC
                    var reaPwrFBchCycList = new List<string>();
                    reaPwrFBchCycList.Add(REAPWRF);
                    reaPwrFBchCycList.Add(BHCYC);
                    listToReturn.Add(reaPwrFBchCycList);
                    // APPPWR, BHCYC
                    var appPwrFBchCycList = new List<string>();
                    appPwrFBchCycList.Add(APPPWR);
                    appPwrFBchCycList.Add(BHCYC);
                    listToReturn.Add(appPwrFBchCycList);
                    // CORAPPPWRF, BHCYC
                    var corappPwrFBchCycList = new List<string>();
                    corappPwrFBchCycList.Add(CORAPPPWRF);
                    corappPwrFBchCycList.Add(BHCYC);
                    listToReturn.Add(corappPwrFBchCycList);
                    break;
                // [B200MS] is always added. [B3SEC] follows only if doB3SecOn is true, then
                // [B10MIN] only if doB10MinOn is true. For example, doB3SecOn = true and
                // doB10MinOn = null give [[B200MS], [B3SEC]].
                case ParameterGroupTypeEnum.GB200M:
                    listToReturn.Add(CreateKeywordAsAString(B200MS));
                    // A pattern match against true is false for both null and false, so leaving a
                    // flag at its default null behaves exactly like passing false and never
                    // throws.
                    if (doB3SecOn is true)
                    {
                        listToReturn.Add(CreateKeywordAsAString(B3SEC));
                    }
                    if (doB10MinOn is true)
                    {
                        listToReturn.Add(CreateKeywordAsAString(B10MIN));
                    }
                    break;
                // The flags are ignored here: the result is always the single entry [B3SEC], even
                // when doB3SecOn is false or null.
                case ParameterGroupTypeEnum.B2003Sec:
                    listToReturn.Add(CreateKeywordAsAString(B3SEC));
                    break;
                // The flags are ignored here too, so the result is always the single entry
                // [B10MIN].
                case ParameterGroupTypeEnum.B20010Min:
                    listToReturn.Add(CreateKeywordAsAString(B10MIN));
                    break;
                // Yields one to three triples of time base, UI and FEEDER. The B200MS triple is
                // always present, and the B3SEC and B10MIN triples follow in that order when their
                // flags are true.
                case ParameterGroupTypeEnum.B200Current:
                    // combine B200MS, UI, FEEDER.
                    var b200UiFeederList = new List<string>();
                    b200UiFeederList.Add(B200MS);
                    b200UiFeederList.Add(UI);
                    b200UiFeederList.Add(FEEDER);
                    listToReturn.Add(b200UiFeederList);

                    // combine B3SEC, UI, FEEDER
                    List<string> B3SecUiFeederList;
                    // Worked case: with both flags true the result is [B200MS, UI, FEEDER],
                    // [B3SEC, UI, FEEDER], [B10MIN, UI, FEEDER]. With both null only the first
                    // triple remains.
                    if (doB3SecOn is true)
                    {
                        B3SecUiFeederList = new List<string>();
                        B3SecUiFeederList.Add(B3SEC);
                        B3SecUiFeederList.Add(UI);
                        B3SecUiFeederList.Add(FEEDER);
                        listToReturn.Add(B3SecUiFeederList);
                    }

                    // combine B10MIN, UI, FEEDER
                    if (doB10MinOn is true)
                    {
                        var B10MinUiFeederList = new List<string>();
                        B10MinUiFeederList.Add(B10MIN);
                        B10MinUiFeederList.Add(UI);
                        B10MinUiFeederList.Add(FEEDER);
                        listToReturn.Add(B10MinUiFeederList);
                    }
                    break;
                // Braces give this case its own scope, so the same local names (actPwrList,
                // tempWorkingList and so on) can be declared again in the later B200 cases. It
                // yields four pairs with B200MS, then four with B3SEC and four with B10MIN as the
                // flags allow, for 4, 8 or 12 entries.
                case ParameterGroupTypeEnum.B200FundHarmoPow:
                    {
                        // ACTPWR
                        var actPwrList = new List<string>();
                        actPwrList.Add(ACTPWR);
                        actPwrList.Add(B200MS);
                        listToReturn.Add(actPwrList);

                        // REAPWR
                        var reaPwrList = new List<string>();
                        reaPwrList.Add(REAPWR);
                        reaPwrList.Add(B200MS);
                        listToReturn.Add(reaPwrList);

                        // APPPWR
                        var appPwrList = new List<string>();
                        appPwrList.Add(APPPWR);
                        appPwrList.Add(B200MS);
                        listToReturn.Add(appPwrList);

                        // CORAPPPWR
                        var corapppowList = new List<string>();
                        corapppowList.Add(CORAPPPWR);
                        corapppowList.Add(B200MS);
                        listToReturn.Add(corapppowList);

                        // Declared without a value and assigned only inside the flag blocks. Each
                        // block gives it a fresh list before filling it.
                        List<string> tempWorkingList;

                        // Worked case: doB3SecOn = true and doB10MinOn = false give eight entries,
                        // the four power keywords with B200MS followed by the same four with
                        // B3SEC.
                        if (doB3SecOn is true)
                        {
                            // ACTPWR 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(ACTPWR);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // REAPWR 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(REAPWR);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // APPPWR 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(APPPWR);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // CORAPPPWR 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(CORAPPPWR);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);
                        }

                        // The B10MIN pairs are appended after any B3SEC pairs, so with both flags
                        // true the 10-minute entries sit at positions 8 to 11 of the result.
                        if (doB10MinOn is true)
                        {
                            // ACTPWR 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(ACTPWR);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // REAPWR 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(REAPWR);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // APPPWR 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(APPPWR);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // CORAPPPWR 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(CORAPPPWR);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);
                        }
                        break;
                    }
                // Same structure as B200FundHarmoPow with the H-suffixed keywords: four B200MS
                // pairs, plus four per enabled flag, for 4, 8 or 12 entries in the order 200 ms, 3
                // s, 10 min.
                case ParameterGroupTypeEnum.B200HarmonicsOnlyPow:
                    {
                        // ACTPWRH
                        var actPwrList = new List<string>();
                        actPwrList.Add(ACTPWRH);
                        actPwrList.Add(B200MS);
                        listToReturn.Add(actPwrList);

                        // REAPWRH
                        var reaPwrList = new List<string>();
                        reaPwrList.Add(REAPWRH);
                        reaPwrList.Add(B200MS);
                        listToReturn.Add(reaPwrList);

                        // APPPWRH
                        var appPwrList = new List<string>();
                        appPwrList.Add(APPPWRH);
                        appPwrList.Add(B200MS);
                        listToReturn.Add(appPwrList);

                        // CORAPPPWRH
                        var corappPwrList = new List<string>();
                        corappPwrList.Add(CORAPPPWRH);
                        corappPwrList.Add(B200MS);
                        listToReturn.Add(corappPwrList);

                        List<string> tempWorkingList;

                        // Only a flag that is exactly true adds the B3SEC pairs; null and false
                        // skip the block.
                        if (doB3SecOn is true)
                        {
                            // ACTPWRH 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(ACTPWRH);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // REAPWRH 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(REAPWRH);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // APPPWRH 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(APPPWRH);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // CORAPPPWRH 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(CORAPPPWRH);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);
                        }

                        if (doB10MinOn is true)
                        {
                            // ACTPWRH 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(ACTPWRH);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // REAPWRH 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(REAPWRH);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // APPPWRH 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(APPPWRH);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // CORAPPPWRH 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(CORAPPPWRH);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);
                        }
                        break;
                    }
                // Same structure again with the F-suffixed keywords. APPPWRF appears in all three
                // time-base blocks here, with the same 4, 8 or 12 entry count depending on the
                // flags.
                case ParameterGroupTypeEnum.B200FundOnlyPow:
                    {
                        // ACTPWRF
                        var actPwrList = new List<string>();
                        actPwrList.Add(ACTPWRF);
                        actPwrList.Add(B200MS);
                        listToReturn.Add(actPwrList);

                        // REAPWRF
                        var reaPwrList = new List<string>();
                        reaPwrList.Add(REAPWRF);
                        reaPwrList.Add(B200MS);
                        listToReturn.Add(reaPwrList);

                        // APPPWRF
                        var appPwrList = new List<string>();
                        appPwrList.Add(APPPWRF);
                        appPwrList.Add(B200MS);
                        listToReturn.Add(appPwrList);

                        // CORAPPPWRF
                        var corappPwrList = new List<string>();
                        corappPwrList.Add(CORAPPPWRF);
                        corappPwrList.Add(B200MS);
                        listToReturn.Add(corappPwrList);

                        List<string> tempWorkingList;

                        // Reuses the tempWorkingList pattern: each pair is a new list, so no two
                        // entries share an instance.
                        if (doB3SecOn is true)
                        {
                            // ACTPWRF 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(ACTPWRF);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // REAPWRF 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(REAPWRF);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // APPPWRF 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(APPPWRF);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            // CORAPPPWRF 3Sec
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(CORAPPPWRF);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);
                        }

                        if (doB10MinOn is true)
                        {
                            // ACTPWRF 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(ACTPWRF);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // REAPWRF 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(REAPWRF);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // APPPWRF 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(APPPWRF);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            // CORAPPPWRF 10Min
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(CORAPPPWRF);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);
                        }
                        break;
                    }
                // Yields MULTI with HRMS and MULTI with HRMSPER for each active time base, so 2, 4
                // or 6 triples. Both flags true give the B200MS pair, then the B3SEC pair, then
                // the B10MIN pair.
                case ParameterGroupTypeEnum.B200Harmonics:
                    {
                        // MULTI HRMS 200ms.
                        var multiHrmsList = new List<string>();
                        multiHrmsList.Add(MULTI);
                        multiHrmsList.Add(HRMS);
                        multiHrmsList.Add(B200MS);
                        listToReturn.Add(multiHrmsList);
                        // MULTI HRMSPER 200ms.
                        var multiHrmsPerList = new List<string>();
                        multiHrmsPerList.Add(MULTI);
                        multiHrmsPerList.Add(HRMSPER);
                        multiHrmsPerList.Add(B200MS);
                        listToReturn.Add(multiHrmsPerList);

                        // Same for 3s.
                        List<string> tempWorkingList;
                        // The HRMS triple is added before the HRMSPER triple, the same order used
                        // for the B200MS entries above.
                        if (doB3SecOn is true)
                        {
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(MULTI);
                            tempWorkingList.Add(HRMS);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);

                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(MULTI);
                            tempWorkingList.Add(HRMSPER);
                            tempWorkingList.Add(B3SEC);
                            listToReturn.Add(tempWorkingList);
                        }

                        // Add 10 Min if B_10_min is on.
                        if (doB10MinOn is true)
                        {
                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(MULTI);
                            tempWorkingList.Add(HRMS);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);

                            tempWorkingList = new List<string>();
                            tempWorkingList.Add(MULTI);
                            tempWorkingList.Add(HRMSPER);
                            tempWorkingList.Add(B10MIN);
                            listToReturn.Add(tempWorkingList);
                        }
                        break;
                    }
                // These five groups are accepted but produce no keyword combinations. The caller
                // gets an empty list rather than an exception, so checking Count is the way to
                // tell them apart.
                case ParameterGroupTypeEnum.CBCFreq:
                case ParameterGroupTypeEnum.CBCActiveReActHar:
                case ParameterGroupTypeEnum.B200InterHarmonics:
                case ParameterGroupTypeEnum.B200PhasorsInterHarmAngle:
                case ParameterGroupTypeEnum.GStatistics:
                    break;
                default:
                    // Reached for any enum value not named in a case above, including an integer
                    // cast to the enum that matches no defined member.
                    throw new NotSupportedException("Not supported parameter group");
            }

            // Hands back the list built by the matching case. It is non-null on every path that
            // does not throw.
            return listToReturn;
        }

        /// <summary>
        /// Wraps one keyword in a new one-element list, so that single-keyword entries have the
        /// same list-of-lists shape as the multi-keyword ones. Each call returns a distinct
        /// instance.
        /// </summary>
        private static List<string> CreateKeywordAsAString(string keyword)
        {
            return new List<string> { keyword };
        }
        #endregion
    }
}
