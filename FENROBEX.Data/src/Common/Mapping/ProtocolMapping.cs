/*
 * Translates numeric protocol codes into parameter names and measurement parameter objects, and
 * names back into codes. Each lookup tries a cache first, then the code or name directly in the
 * supplied dictionaries, then derived forms. For codes, each bit-range list reduces the code to a
 * base code; for names, each section-name list rebuilds a base name. A successful derived lookup
 * is written back to the caches, and for codes also into the code-to-parameter dictionary under
 * the full code, so repeat lookups stop at the direct step. The Try methods turn exceptions into a
 * false result.
 */
using FENROBEX.Translator;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using System.Threading;

namespace FENROBEX.Data.Common.Mapping
{
    /// <summary>
    /// Two ReaderWriterLockSlim instances guard the code-to-name cache and the code-to-parameter
    /// dictionary. Each read lock is released before a write lock is taken, and the two locks are
    /// never held together, because ReaderWriterLockSlim by default rejects entering a write lock
    /// while holding a read lock. The name-to-code lookups take no lock.
    /// </summary>
    public class ProtocolMapping
    {
        private Version _version;
        /// <summary>
        /// Each element is a sequence of code ranges applied in order. For a code with no direct
        /// entry, every element is tried until one reduces the code to a known base code.
        /// </summary>
        private List<BitRangeList> _bitRangeList;
        /// <summary>
        /// Candidate section-name sets used to rebuild a base name in the name-to-code lookups.
        /// Only sets with as many names as the name has section positions are tried.
        /// </summary>
        private List<SectionNameList> _sectionsNameList;
        private Dictionary<string, ParamCodeMap> _parametersToCodes;
        /// <summary>
        /// Supplied at construction and also written to: codes resolved through a derived lookup
        /// are stored here with their generated measurement parameter.
        /// </summary>
        private Dictionary<uint, ParamCodeMap> _codesToParameters;
        private Dictionary<Group, HashSet<Tuple<IntervalSynchronized,CalculationBase,QuantityEnum>>> _groupToInfoList;

        /// <summary>
        /// Shared by the parameter and configuration lookups, so whichever path resolves a code
        /// first decides the name both return for it later.
        /// </summary>
        private Dictionary<uint, string> _cachedCodeToName;
        /// <summary>
        /// Shared by GetParameterCode and GetConfiguraionCode and read and written without a lock.
        /// </summary>
        private Dictionary<string, uint> _cachedNameToCode;
        /// <summary>
        /// Receives each code that a Try method failed to resolve.
        /// </summary>
        private HashSet<uint> _notExsitingCodes;

        private ReaderWriterLockSlim _lockCodesToNameMap;
        private ReaderWriterLockSlim _lockCodesToParametersMap;

        /// <summary>
        /// The dictionaries and lists are kept by reference, so the caching writes below change the
        /// caller's collections, and the properties return those same instances. Only the two
        /// caches and the failed-code set start empty here.
        /// </summary>
        public ProtocolMapping(Version version, Dictionary<string, ParamCodeMap> parametersToCodes, Dictionary<uint, ParamCodeMap> codesToParameters, List<BitRangeList> bitRangeList,
            List<SectionNameList> sectionsNameList, Dictionary<Group, HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>>> groupToInfoCollection)
        {
            _bitRangeList = bitRangeList;
            _parametersToCodes = parametersToCodes;
            _codesToParameters = codesToParameters;
            _sectionsNameList = sectionsNameList;
            _cachedCodeToName = new Dictionary<uint, string>();
            _cachedNameToCode = new Dictionary<string, uint>();
            _notExsitingCodes = new HashSet<uint>();
            _groupToInfoList = groupToInfoCollection;
            _version = version;
            _lockCodesToNameMap = new ReaderWriterLockSlim();
            _lockCodesToParametersMap = new ReaderWriterLockSlim();
        }

        public List<BitRangeList> BitRangeList { get { return _bitRangeList; } }

        public Dictionary<string, ParamCodeMap> ParametersToCodes { get { return _parametersToCodes; } }

        public Dictionary<uint, ParamCodeMap> CodesToParameters { get { return _codesToParameters; } }

        private List<BitRangeList> SortList(List<BitRangeList> list)
        {
            var modifiedList = new List<Tuple<BitRangeList, int>>();

            for (int i = 0; i < list.Count; i++)
            {
                modifiedList.Add(new Tuple<BitRangeList, int>(list[i], list[i].List.Count));
            }

            modifiedList.OrderByDescending(a => a.Item2);
            modifiedList.Reverse();

            List<BitRangeList> result = new List<BitRangeList>();
            for (int i = 0; i < modifiedList.Count; i++)
            {
                result.Add(modifiedList[i].Item1);
            }

            return result;
        }

        private List<SectionNameList> SortList(List<SectionNameList> list)
        {
            var modifiedList = new List<Tuple<SectionNameList, int>>();

            for (int i = 0; i < list.Count; i++)
            {
                modifiedList.Add(new Tuple<SectionNameList, int>(list[i], list[i].List.Count));
            }

            modifiedList.OrderByDescending(a => a.Item2);
            modifiedList.Reverse();

            List<SectionNameList> result = new List<SectionNameList>();
            for (int i = 0; i < modifiedList.Count; i++)
            {
                result.Add(modifiedList[i].Item1);
            }

            return result;
        }

        /// <summary>
        /// Plain lookup in the group dictionary, which this class never modifies.
        /// </summary>
        public bool TryGetSupportedCalcBase(Group group, out HashSet<Tuple<IntervalSynchronized, CalculationBase, QuantityEnum>> infoList) =>
            _groupToInfoList.TryGetValue(group, out infoList);

        /// <summary>
        /// Any exception from GetParameterName, including the not-found one, gives false with an
        /// empty name and a null parameter, and records the code.
        /// </summary>
        public bool TryGetParameterAndName(uint code,
            out string name, out MeasurementParameterBase measurementParametr)
        {
            measurementParametr = null;
            name = String.Empty;

            try
            {
                name = GetParameterName(code, out measurementParametr);
                return true;
            }
            catch
            {
                _notExsitingCodes.Add(code);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as above, wrapped around GetParameter.
        /// </summary>
        public bool TryGetParameter(uint code, out MeasurementParameterBase measurementParametr)
        {
            measurementParametr = null;

            try
            {
                measurementParametr = GetParameter(code);
                return true;
            }
            catch
            {
                _notExsitingCodes.Add(code);
                return false;
            }
        }

        /// <summary>
        /// Resolves in three steps: the name cache, a direct entry for the code, then each
        /// bit-range list in turn. The first step that succeeds returns, and the method throws when
        /// none does.
        /// </summary>
        public string GetParameterName(uint code, out MeasurementParameterBase measurementParameter)
        {
            measurementParameter = null;
            string name = string.Empty;
            ParamCodeMap paramCodeMap = null;

            _lockCodesToNameMap.EnterReadLock();
            try
            {
                // A cache hit returns the cached name and builds a new measurement parameter from
                // it on every call, always as REAL4 with no unit, whatever the entry's own data
                // type.
                if (_cachedCodeToName.TryGetValue(code, out name))
                {
                    measurementParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(name, Configurations.Enums.FENROBEXType.REAL4, null, true);
                    return name;
                }
            }
            catch { }
            finally { _lockCodesToNameMap.ExitReadLock(); }
            bool isExistInParamDic = false;
            _lockCodesToParametersMap.EnterReadLock();
            try
            {
                isExistInParamDic = _codesToParameters.TryGetValue(code, out paramCodeMap);
            }
            catch { }
            finally { _lockCodesToParametersMap.ExitReadLock(); }
            if (isExistInParamDic)
            {
                // An entry with no section indexing gives a plain name. The entry is then replaced
                // by a new map holding the generated parameter, carrying over only the name, code,
                // parameter and section list.
                if (paramCodeMap.SectionNameToIndexingList.Count == 0)
                {
                    var paramWithoutSections = paramCodeMap.GetParameterWithoutSections(code);
                    measurementParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramWithoutSections, Configurations.Enums.FENROBEXType.REAL4, null, true);

                    if (measurementParameter != null)
                    {
                        _lockCodesToParametersMap.EnterWriteLock();
                        try
                        {
                            _codesToParameters[code] = new ParamCodeMap() { NameBase = paramWithoutSections, CodeBase = code, MeasurementParameter = measurementParameter, SectionNameToIndexingList = paramCodeMap.SectionNameToIndexingList };
                        }
                        catch { }
                        finally { _lockCodesToParametersMap.ExitWriteLock(); }
                    }
                    // The name is cached even when no parameter could be generated.
                    _lockCodesToNameMap.EnterWriteLock();
                    try
                    {
                        _cachedCodeToName[code] = paramWithoutSections;
                    }
                    catch { }
                    finally { _lockCodesToNameMap.ExitWriteLock(); }
                    return paramWithoutSections;
                }
                else
                {
                    // For an entry with section indexing, the stored parameter's ToString text
                    // serves as the name.
                    measurementParameter = paramCodeMap.MeasurementParameter;
                    _lockCodesToNameMap.EnterWriteLock();
                    try
                    {
                        _cachedCodeToName[code] = measurementParameter.ToString();
                    }
                    catch { }
                    finally { _lockCodesToNameMap.ExitWriteLock(); }
                    return measurementParameter.ToString();
                }
            }

            // Each range masks the running value and then adds its offset, so the order of ranges
            // matters. Example: code 0x1234 with one range of Mask 0xFF00 and Offset 0x10 gives
            // 0x1200 + 0x10 = 0x1210, which is then looked up.
            foreach (var bitRangeList in _bitRangeList)
            {
                uint calcCode = code;

                foreach (var codeRange in bitRangeList.List)
                {
                    calcCode = calcCode & codeRange.Mask;
                    calcCode = calcCode + codeRange.Offset;
                }

                isExistInParamDic = false;
                _lockCodesToParametersMap.EnterReadLock();
                try
                {
                    isExistInParamDic = _codesToParameters.TryGetValue(calcCode, out paramCodeMap);
                }
                catch { }
                finally { _lockCodesToParametersMap.ExitReadLock(); }

                if (isExistInParamDic)
                {
                    // The base entry must have a non-empty bit-range list of the same length as
                    // the current one, and each of its ranges must be found in the current list by
                    // List.Contains. isExist becomes true as soon as one range is missing, which
                    // rejects this list and moves on to the next.
                    if (paramCodeMap.CodeBitRangeList.List.Count != 0 && bitRangeList.List.Count == paramCodeMap.CodeBitRangeList.List.Count)
                    {
                        var isExist = false;

                        foreach (var codeBitRange in paramCodeMap.CodeBitRangeList.List)
                        {
                            if (!bitRangeList.List.Contains(codeBitRange))
                            {
                                isExist = true;
                                break;
                            }
                        }

                        if (!isExist)
                        {
                            // The original code, not the reduced one, is passed on, so the section
                            // parts are read from the full code.
                            var paramWithSections = paramCodeMap.GetParameterNameWithSections(code, out measurementParameter);

                            if (measurementParameter != null)
                            {
                                _lockCodesToParametersMap.EnterWriteLock();
                                try
                                {
                                    // Stored under the full code, so the next lookup of this code
                                    // takes the direct path, where the copied section list decides
                                    // the branch.
                                    _codesToParameters[code] = new ParamCodeMap() { NameBase = paramWithSections, CodeBase = code, MeasurementParameter = measurementParameter, SectionNameToIndexingList = paramCodeMap.SectionNameToIndexingList };
                                }
                                catch { }
                                finally { _lockCodesToParametersMap.ExitWriteLock(); }
                            }
                            _lockCodesToNameMap.EnterWriteLock();
                            try
                            {
                                _cachedCodeToName[code] = paramWithSections;
                            }
                            catch { }
                            finally { _lockCodesToNameMap.ExitWriteLock(); }
                            return paramWithSections;
                        }
                    }
                }
            }
            // Reached when no bit-range list leads to a matching entry.
            throw new Exception("Parameter not found");
        }

        /// <summary>
        /// Same search as GetParameterName but without the name cache first, and it returns the
        /// parameter object. Here generation uses the entry's own data type and unit.
        /// </summary>
        public MeasurementParameterBase GetParameter(uint code)
        {
            MeasurementParameterBase measurementParameter = null;
            string name = string.Empty;
            ParamCodeMap paramCodeMap = null;

            bool isExistInParamDic = false;
            _lockCodesToParametersMap.EnterReadLock();
            try
            {
                isExistInParamDic = _codesToParameters.TryGetValue(code, out paramCodeMap);
            }
            catch { }
            finally { _lockCodesToParametersMap.ExitReadLock(); }
            if (isExistInParamDic)
            {
                // An entry stored by an earlier lookup already holds its parameter, so the method
                // returns at once.
                if (paramCodeMap.MeasurementParameter != null)
                {
                    return paramCodeMap.MeasurementParameter;
                }

                // The generated parameter may be null. The entry is replaced only when it is not
                // null, and this path does not touch the name cache.
                if (paramCodeMap.SectionNameToIndexingList.Count == 0)
                {
                    var paramWithoutSections = paramCodeMap.GetParameterWithoutSections(code);

                    measurementParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramWithoutSections, paramCodeMap.DataType, paramCodeMap.Unit, false);
                    if (measurementParameter != null)
                    {
                        _lockCodesToParametersMap.EnterWriteLock();
                        try
                        {
                            _codesToParameters[code] = new ParamCodeMap() { NameBase = paramWithoutSections, CodeBase = code, MeasurementParameter = measurementParameter, SectionNameToIndexingList = paramCodeMap.SectionNameToIndexingList };
                        }
                        catch { }
                        finally { _lockCodesToParametersMap.ExitWriteLock(); }
                    }
                    return measurementParameter;
                }
                else
                {
                    // This branch is reached only when the stored parameter is null, so it returns
                    // null.
                    measurementParameter = paramCodeMap.MeasurementParameter;
                    return measurementParameter;
                }
            }

            // Same masking and matching as in GetParameterName. A match also fills the name cache,
            // and the returned parameter may be null.
            foreach (var bitRangeList in _bitRangeList)
            {
                uint calcCode = code;

                foreach (var codeRange in bitRangeList.List)
                {
                    calcCode = calcCode & codeRange.Mask;
                    calcCode = calcCode + codeRange.Offset;
                }

                isExistInParamDic = false;

                _lockCodesToParametersMap.EnterReadLock();
                try
                {
                    isExistInParamDic = _codesToParameters.TryGetValue(calcCode, out paramCodeMap);
                }
                catch { }
                finally { _lockCodesToParametersMap.ExitReadLock(); }

                if (isExistInParamDic)
                {
                    if (paramCodeMap.CodeBitRangeList.List.Count != 0 && bitRangeList.List.Count == paramCodeMap.CodeBitRangeList.List.Count)
                    {
                        var isExist = false;

                        foreach (var codeBitRange in paramCodeMap.CodeBitRangeList.List)
                        {
                            if (!bitRangeList.List.Contains(codeBitRange))
                            {
                                isExist = true;
                                break;
                            }
                        }

                        if (!isExist)
                        {
                            var paramWithSections = paramCodeMap.GetParameterNameWithSections(code, out measurementParameter);

                            if (measurementParameter != null)
                            {
                                _lockCodesToParametersMap.EnterWriteLock();
                                try
                                {
                                    _codesToParameters[code] = new ParamCodeMap() { NameBase = paramWithSections, CodeBase = code, MeasurementParameter = measurementParameter, SectionNameToIndexingList = paramCodeMap.SectionNameToIndexingList };
                                }
                                catch { }
                                finally { _lockCodesToParametersMap.ExitWriteLock(); }
                            }
                            _lockCodesToNameMap.EnterWriteLock();
                            try
                            {
                                _cachedCodeToName[code] = paramWithSections;
                            }
                            catch { }
                            finally { _lockCodesToNameMap.ExitWriteLock(); }
                            return measurementParameter;
                        }
                    }
                }
            }
            throw new Exception("Parameter not found");
        }

        /// <summary>
        /// An empty name counts as failure, just like an exception, and both record the code.
        /// </summary>
        public bool TryGetConfigurationName(uint code, out string name)
        {
            name = String.Empty;

            try
            {
                name = GetConfigurationName(code);

                if (String.IsNullOrEmpty(name))
                {
                    _notExsitingCodes.Add(code);
                    return false;
                }

                return true;
            }
            catch
            {
                _notExsitingCodes.Add(code);
                return false;
            }
        }

        /// <summary>
        /// Shares the name cache with GetParameterName. The direct branch is chosen by the entry's
        /// section-name list rather than its indexing list. The derived step clears bit ranges
        /// instead of applying masks, and the method returns an empty string instead of throwing
        /// when nothing matches.
        /// </summary>
        public string GetConfigurationName(uint code)
        {
            string name = String.Empty;
            ParamCodeMap paramCodeMap = null;

            _lockCodesToNameMap.EnterReadLock();
            try
            {
                if (_cachedCodeToName.TryGetValue(code, out name))
                {
                    return name;
                }
            }
            catch { }
            finally { _lockCodesToNameMap.ExitReadLock(); }

            bool isExistInParamDic = false;
            _lockCodesToParametersMap.EnterReadLock();
            try
            {
                isExistInParamDic = _codesToParameters.TryGetValue(code, out paramCodeMap);
            }
            catch { }
            finally { _lockCodesToParametersMap.ExitReadLock(); }
            if (isExistInParamDic)
            {
                if (paramCodeMap.SectionsNameList.List.Count == 0)
                {
                    name = paramCodeMap.GetParameterWithoutSections(code);
                    _lockCodesToNameMap.EnterWriteLock();
                    try
                    {
                        _cachedCodeToName[code] = name;
                    }
                    catch { }
                    finally { _lockCodesToNameMap.ExitWriteLock(); }
                    return name;
                }
                else
                {
                    name = paramCodeMap.GetConfigurationNameWithSections(code);
                    _lockCodesToNameMap.EnterWriteLock();
                    try
                    {
                        _cachedCodeToName[code] = name;
                    }
                    catch { }
                    finally { _lockCodesToNameMap.ExitWriteLock(); }
                    return name;
                }
            }

            foreach (var bitRangeList in _bitRangeList)
            {
                uint calcCode = code;

                foreach (var codeRange in bitRangeList.List)
                {
                    // This part fills zeros in specific ranges
                    for (int i = codeRange.BitStartRange; i <= codeRange.BitEndRange; i++)
                    {
                        // Example: start 4 and end 7 on 0x1234 clears 0x30 and gives 0x1204 before
                        // the offset is added. Math.Pow gives exact powers of two for bits 0 to
                        // 31.
                        uint bit = (uint)Math.Pow(2, i);
                        calcCode = calcCode & (~bit);
                    }

                    calcCode = calcCode + codeRange.Offset;
                }

                isExistInParamDic = false;
                _lockCodesToParametersMap.EnterReadLock();
                try
                {
                    isExistInParamDic = _codesToParameters.TryGetValue(calcCode, out paramCodeMap);
                }
                catch { }
                finally { _lockCodesToParametersMap.ExitReadLock(); }

                if (isExistInParamDic)
                {
                    // Unlike the parameter lookups, the first list whose reduced code has any
                    // entry wins, with no comparison of the entry's bit ranges.
                    name = paramCodeMap.GetConfigurationNameWithSections(code);
                    _lockCodesToNameMap.EnterWriteLock();
                    try
                    {
                        _cachedCodeToName[code] = name;
                    }
                    catch { }
                    finally { _lockCodesToNameMap.ExitWriteLock(); }
                    return name;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Any exception gives false with code 0.
        /// </summary>
        public bool TryGetParameterCode(string name, out uint code)
        {
            try
            {
                code = GetParameterCode(name);
                return true;
            }
            catch
            {
                code = 0;
                return false;
            }
        }

        // parameter might be with example - Harmonics.Harmonic[57]->A (current section is A)
        public uint GetParameterCode(string name)
        {
            uint code;
            if (_cachedNameToCode.TryGetValue(name, out code))
            {
                return code;
            }

            ParamCodeMap paramCodeMap;
            if (_parametersToCodes.TryGetValue(name, out paramCodeMap))
            {
                // The entry's bit-range list decides whether the code is built with or without
                // sections.
                if (paramCodeMap.CodeBitRangeList.List.Count == 0)
                {
                    code = paramCodeMap.GetParameterCodeWithoutSections(name);
                    _cachedNameToCode.Add(name, code);
                    return code;
                }
                else
                {
                    code = paramCodeMap.GetParameterCodeWithSections(name);
                    _cachedNameToCode.Add(name, code);
                    return code;
                }
            }

            // The positions returned through sectionsIndexies are used below as the places where
            // section names are written into the partial name.
            var sectionsIndexies = new List<int>();
            string partialParamName = ParamCodeMap.GetPartialBaseParameterName(name, out sectionsIndexies);

            foreach (var sectionNameList in _sectionsNameList)
            {
                string nameWithoutSections = String.Copy(partialParamName);
                var sectionNames = sectionNameList.List;
                if (sectionsIndexies.Count == sectionNames.Count)
                {
                    int counter = 0;

                    // At each position the section name is inserted after the index, and the one
                    // character that follows the inserted text is removed. counter tracks the net
                    // growth so that later positions shift by it. Example: "P[0]" with index 1 and
                    // section "AB" becomes "P[AB0]", then the character at 4 is removed, giving
                    // "P[AB]" and counter 1.
                    for (int j = 0; j < sectionNames.Count; j++)
                    {
                        var sections = sectionNames[j];
                        int index = sectionsIndexies[j] + counter;

                        nameWithoutSections = nameWithoutSections.Insert(index + 1, sections);
                        counter += sections.Length - 1;
                        nameWithoutSections = nameWithoutSections.Remove(index + 1 + sections.Length, 1);
                    }

                    // The first set whose rebuilt name has an entry wins, and the code is built
                    // from the original full name. The indexer here overwrites an existing key
                    // instead of throwing.
                    if (_parametersToCodes.TryGetValue(nameWithoutSections, out paramCodeMap))
                    {
                        code = paramCodeMap.GetParameterCodeWithSections(name);
                        _cachedNameToCode[name] = code;
                        return code;
                    }
                }
            }
            // Reached when no set has the right count or no rebuilt name has an entry.
            throw new Exception("Parameter not found");
        }

        /// <summary>
        /// A code of 0 is reported as failure, as is any exception.
        /// </summary>
        public bool TryGetConfigurationCode(string name, out uint code)
        {
            try
            {
                code = GetConfiguraionCode(name);

                if (code == 0)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                code = 0;
                return false;
            }
        }

        // parameter might be with example - Harmonics.Harmonic[57]->A (current section is A)
        public uint GetConfiguraionCode(string name)
        {
            uint code;
            if (_cachedNameToCode.TryGetValue(name, out code))
            {
                return code;
            }

            ParamCodeMap paramCodeMap;
            if (_parametersToCodes.TryGetValue(name, out paramCodeMap))
            {
                if (paramCodeMap.CodeBitRangeList.List.Count == 0)
                {
                    code = paramCodeMap.GetParameterCodeWithoutSections(name);
                    // Only this Add is wrapped, so a duplicate key is ignored here.
                    try
                    {
                        _cachedNameToCode.Add(name, code);
                    }
                    catch { }
                    return code;
                }
                else
                {
                    code = paramCodeMap.GetConfigurationCodeWithSections(name);
                    _cachedNameToCode.Add(name, code);
                    return code;
                }
            }

            var sectionsIndexies = new List<int>();
            // Uses the configuration variant to get the partial name and positions. The rebuilding
            // loop below works as in GetParameterCode.
            string partialParamName = ParamCodeMap.GetPartialBaseConfigurationName(name, out sectionsIndexies);

            foreach (var sectionNameList in _sectionsNameList)
            {
                string nameWithoutSections = String.Copy(partialParamName);
                var sectionNames = sectionNameList.List;
                if (sectionsIndexies.Count == sectionNames.Count)
                {
                    int counter = 0;

                    for (int j = 0; j < sectionNames.Count; j++)
                    {
                        var sections = sectionNames[j];
                        int index = sectionsIndexies[j] + counter;

                        nameWithoutSections = nameWithoutSections.Insert(index + 1, sections);
                        counter += sections.Length - 1;
                        nameWithoutSections = nameWithoutSections.Remove(index + 1 + sections.Length, 1);
                    }

                    if (_parametersToCodes.TryGetValue(nameWithoutSections, out paramCodeMap))
                    {
                        code = paramCodeMap.GetConfigurationCodeWithSections(name);
                        _cachedNameToCode[name] = code;
                        return code;
                    }

                }
            }
            throw new Exception("Parameter not found");
        }
    }

    /// <summary>
    /// Ordered section names. GetParameterCode and GetConfiguraionCode pair the j-th name with the
    /// j-th section position, and List exposes the live list.
    /// </summary>
    public class SectionNameList
    {
        private List<string> _list;

        public SectionNameList()
        {
            _list = new List<string>();
        }

        public List<string> List { get { return _list; } }

        public void Add(string newSectionName)
        {
            _list.Add(newSectionName);
        }
    }
}
