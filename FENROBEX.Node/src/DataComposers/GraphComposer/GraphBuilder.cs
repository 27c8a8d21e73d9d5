/*
 * Collects graph series for parameter codes, each stored as a BasicGraph or AngleGraph identified
 * by its code and attribute in _BasicGraphs, while _GraphsCodes remembers every code that has been
 * added. Set methods replace or create a series, and Append methods extend or create one. Lookups
 * scan the list linearly and return the stored lists themselves, so callers share them. Once all
 * data is in, FinalizeAverageParmeters post-processes the series in place, and GetGraphsList then
 * groups them per code for output.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Logger;
using FENROBEX.Node.Common;
using FENROBEX.Node.DataCoordinator;
using FENROBEX.Node.DAL;
using FENROBEX.Node.MathTools;
using FENROBEX.Server.Common.RequestManager;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    sealed class GraphBuilder
    {        
        /// <summary>
        /// Values per code and attribute; FinalizeAverageVolumeInTicks reads its Avg lists and
        /// expects an entry for every code in _GraphsVolumeInTicks.
        /// </summary>
        private Dictionary<ParameterCode, Dictionary<CodesAttribute, List<float>>> _Container;
        /// <summary>
        /// Per-code tick counts, matched by index to the Avg values; set to null once finalized.
        /// </summary>
        private Dictionary<ParameterCode, List<Int64>> _GraphsVolumeInTicks; // Required for average calc
        /// <summary>
        /// Holds one entry per code and attribute pair when built through the Set methods; the
        /// Append methods extend every matching entry.
        /// </summary>
        private List<BasicGraph> _BasicGraphs;
        /// <summary>
        /// Distinct codes; the set ignores repeats, so GetGraphsList emits each code once.
        /// </summary>
        private HashSet<ParameterCode> _GraphsCodes;

        public GraphBuilder()
        {
            _Container = new Dictionary<ParameterCode,Dictionary<CodesAttribute,List<float>>>();
            _GraphsVolumeInTicks = new Dictionary<ParameterCode,List<long>>();
            _BasicGraphs = new List<BasicGraph>();
            _GraphsCodes = new HashSet<ParameterCode>();
        }
        
        /// <summary>
        /// Call this function after finished receiving data.
        /// All auxiliary parameters can be execute here.
        /// </summary>
        public void FinalizeAverageParmeters()
        {
            // Order matters: square roots are taken before FinalizeAngleGraphs rebuilds angle
            // data, so the computed angles are not square-rooted afterwards. Since the first step
            // nulls _GraphsVolumeInTicks, this sequence can run only once.
            FinalizeAverageVolumeInTicks();
            FinalizeAverageDoSqrtOnData();
            FinalizeAngleGraphs();
        }

        
        /// <summary>
        /// Points of Avg series whose tick count is zero become NaN; all other values stay as they
        /// are.
        /// </summary>
        public void FinalizeAverageVolumeInTicks()
        {
            List<float> graph;
            List<Int64> aux;

            foreach (ParameterCode code in _GraphsVolumeInTicks.Keys)
            {
                // A code with no Avg series is skipped, but a code missing from _Container
                // entirely would raise KeyNotFoundException.
                if (_Container[code].ContainsKey(CodesAttribute.Avg)) // if No AVG no need to execute this function
                {
                    graph = _Container[code][CodesAttribute.Avg];
                    aux = _GraphsVolumeInTicks[code];

                    // aux must hold at least graph.Count entries, or the index throws.
                    for (int i = 0; i < graph.Count; i++)
                    {
                        // Zero ticks means there is no volume behind the point, so its average is
                        // undefined; NaN marks it instead of leaving a misleading value.
                        if (aux[i] == 0)
                        {
                            graph[i] = float.NaN;

                        }
                    }
                }
            }

            // Released after use; a later call would throw when enumerating the null dictionary.
            _GraphsVolumeInTicks = null;
        }        


        public void FinalizeAverageDoSqrtOnData()
        {
            int len, i;
            foreach (BasicGraph graph in _BasicGraphs)
            {
                // Only Avg graphs whose code's AvgType is RMS qualify; for example, a stored value
                // of 9 becomes 3, while a negative or NaN value becomes NaN.
                if (graph.Attribute == CodesAttribute.Avg && graph.GraphCode.AvgType == AvgCalculationType.RMS)
                {
                    len = graph.Data.Count;
                    for (i = 0; i < len; i++)
                    {
                        graph.Data[i] = (float)Math.Sqrt(graph.Data[i]);
                    }
                }
            }
        }


        public void FinalizeAngleGraphs()
        {
            foreach (BasicGraph graph in _BasicGraphs)
            {
                // Plain BasicGraph entries are left unchanged.
                if (graph is AngleGraph)
                {
                    ((AngleGraph)graph).FinalizeAngleGraph();
                }
            }
        }

        
        /// <summary>
        /// Returns the volume in ticks of the average graph of the given parameter.
        /// </summary>
        /// <param name="Code"></param>
        /// <returns>Null if Code is null</returns>
        public List<long> GetVolumeInTicks(ParameterCode Code)
        {
            // A null code returns null, but a non-null code without an Avg graph throws at the
            // end.
            if(Code == null)
            {
                return null;
            }

            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == CodesAttribute.Avg)
                {
                    return graph.GraphsVolumeInTicks;
                }
            }
            throw new ArgumentException("Can't find graph and AVG : " + Code);
        }


        /// <summary>
        /// Both arguments must be non-null; unlike GetVolumeInTicks, a null code throws.
        /// </summary>
        public void SetVolumeInTicks(ParameterCode Code, List<long> Volume)
        {
            if(Code == null)
            {
                throw new ArgumentNullException("Code");
            }
            if (Volume == null)
            {
                throw new ArgumentNullException("Volume");
            }

            // If no Avg graph exists for Code, the call returns without storing anything.
            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == CodesAttribute.Avg)
                {
                    // Stored by reference, so later changes to the caller's list show up in
                    // GetVolumeInTicks.
                    graph.GraphsVolumeInTicks = Volume;
                    return;
                }
            }
        }


        #region Start Time | End Time

        public void AppendTime(ParameterCode Code, CodesAttribute Attributes, List<Int64> StartTime, List<Int64> EndTime)
        {
            if (StartTime == null)
            {
                throw new ArgumentNullException("StartTime");
            }
            if (EndTime == null)
            {
                throw new ArgumentNullException("EndTime");
            }
            // Equal counts keep start and end entries paired by index.
            if (StartTime.Count != EndTime.Count)
            {
                throw new ArgumentException("StartTime.Count != EndTime.Count");
            }

            // The graph must already exist through a Set or Append call; otherwise the times are
            // dropped silently.
            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == Attributes)
                {
                    graph.StartTime.AddRange(StartTime);
                    graph.EndTime.AddRange(EndTime);
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike GetGraph, a missing pair throws instead of returning null; the returned list is
        /// the graph's own.
        /// </summary>
        public List<Int64> StartTime(ParameterCode Code, CodesAttribute Attributes)
        {
            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == Attributes)
                {
                    return graph.StartTime;
                }
            }
            throw new ArgumentException("Can't find graph and its Attribute : " + Code);
        }

        /// <summary>
        /// Same lookup rules as StartTime.
        /// </summary>
        public List<Int64> EndTime(ParameterCode Code, CodesAttribute Attributes)
        {
            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == Attributes)
                {
                    return graph.EndTime;
                }
            }
            throw new ArgumentException("Can't find graph and its Attribute : " + Code);
        }

        #endregion


        #region Graph Accessors

        /// <summary>
        /// Returns an empty list when no graph has this code, and one entry per matching graph, so
        /// duplicate pairs appear twice.
        /// </summary>
        public List<CodesAttribute> GetGraphAttributes(ParameterCode Code)
        {
            if (Code == null)
            {
                throw new ArgumentNullException("Code");
            }

            List<CodesAttribute> res = new List<CodesAttribute>();

            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code))
                {
                    res.Add(graph.Attribute);
                }
            }

            return res;
        }

        public void SetGraph(ParameterCode Code, CodesAttribute Attribute, List<float> Graph)
        {
            if (Code == null)
            {
                throw new ArgumentNullException("Code");
            }

            if (Graph == null)
            {
                throw new ArgumentNullException("Graph");
            }

            // An existing pair keeps its object and gets the new list; the scan stops at the first
            // match.
            foreach (BasicGraph oldGraph in _BasicGraphs)
            {
                if (oldGraph.GraphCode.Equals(Code) && oldGraph.Attribute == Attribute)
                {
                    oldGraph.Data = Graph;
                    return;
                }
            }

            // New graphs keep the caller's list itself, so later appends to this pair grow that
            // list.
            BasicGraph newGraph = new BasicGraph();
            newGraph.GraphCode = Code;
            newGraph.Attribute = Attribute;
            newGraph.Data = Graph;
            _BasicGraphs.Add(newGraph);
            _GraphsCodes.Add(Code);
        }

        public void SetAngleGraph(ParameterCode Code, CodesAttribute Attribute, List<VectorValues> Graph)
        {
            if (Code == null)
            {
                throw new ArgumentNullException("Code");
            }
            
            if (Graph == null)
            {
                throw new ArgumentNullException("Graph");
            }
            
            foreach (BasicGraph oldGraph in _BasicGraphs)
            {
                if (oldGraph.GraphCode.Equals(Code) && oldGraph.Attribute == Attribute)
                {
                    // A pair already held by a plain BasicGraph cannot become an angle graph.
                    if (!(oldGraph is AngleGraph))
                    {
                        throw new ArgumentException("Graph must be from type AngleGraph.");
                    }

                    ((AngleGraph)oldGraph).VectorValue = Graph;
                    return;
                }
            }

            AngleGraph newGraph = new AngleGraph();
            newGraph.GraphCode = Code;
            newGraph.Attribute = Attribute;
            // Only the vectors are stored here; numeric angles exist in Data after
            // FinalizeAngleGraphs.
            newGraph.VectorValue = Graph;
            _BasicGraphs.Add(newGraph);
            _GraphsCodes.Add(Code);
        }

        public void AppendGraph(ParameterCode Code, CodesAttribute Attribute, List<float> Graph)
        {
            if (Code == null)
            {
                throw new ArgumentNullException("Code");
            }

            if (Graph == null)
            {
                throw new ArgumentNullException("Graph");
            }

            bool appeneded = false;

            // The loop does not stop at a match, so every graph with this pair receives the
            // values.
            foreach (BasicGraph oldGraph in _BasicGraphs)
            {
                if (oldGraph.GraphCode.Equals(Code) && oldGraph.Attribute == Attribute)
                {
                    appeneded = true;
                    oldGraph.Data.AddRange(Graph);
                }
            }

            if (!appeneded)
            {
                BasicGraph newGraph = new BasicGraph();
                newGraph.GraphCode = Code;
                newGraph.Attribute = Attribute;
                newGraph.Data = Graph;
                _BasicGraphs.Add(newGraph);
                _GraphsCodes.Add(Code);
            }
        }


        public void AppendGraphAndPowerValueBy2(ParameterCode Code, CodesAttribute Attribute, List<float> Graph)
        {
            if (Code == null)
            {
                throw new ArgumentNullException("Code");
            }

            if (Graph == null)
            {
                throw new ArgumentNullException("Graph");
            }

            bool appeneded = false;
            float val;

            foreach (BasicGraph oldGraph in _BasicGraphs)
            {
                if (oldGraph.GraphCode.Equals(Code) && oldGraph.Attribute == Attribute)
                {
                    appeneded = true;
                    // Each incoming value is squared before storing, for example -3 becomes 9, and
                    // the caller's list stays unchanged.
                    foreach(float f in Graph)
                    {
                        val = (float)f;
                        val *= val;
                        oldGraph.Data.Add(val);
                    }
                }
            }

            if (!appeneded)
            {
                // A new graph gets squared copies rather than the caller's list, unlike
                // AppendGraph.
                BasicGraph newGraph = new BasicGraph();
                newGraph.GraphCode = Code;
                newGraph.Attribute = Attribute;
                foreach (float f in Graph)
                {
                    val = (float)f;
                    val *= val;
                    newGraph.Data.Add(val);
                }
                _BasicGraphs.Add(newGraph);
                _GraphsCodes.Add(Code);
            }
        }

        /// <summary>
        /// Returns Null if no Such Parameter exist
        /// </summary>
        /// <param name="Code"></param>
        /// <param name="Attribute"></param>
        /// <returns></returns>
        public List<float> GetGraph(ParameterCode Code, CodesAttribute Attribute)
        {
            // A null code and an unknown pair both give null rather than an exception.
            if (Code == null)
            {
                return null;
            }

            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == Attribute)
                {
                    return graph.Data;
                }
            }
            return null;
        }

        public List<VectorValues> GetAngleGraph(ParameterCode Code, CodesAttribute Attribute)
        {
            if (Code == null)
            {
                return null;
            }

            foreach (BasicGraph graph in _BasicGraphs)
            {
                if (graph.GraphCode.Equals(Code) && graph.Attribute == Attribute)
                {
                    // A matching plain BasicGraph throws, while a missing pair returns null.
                    if (!(graph is AngleGraph))
                    {
                        throw new ArgumentException("Graph must be from type AngleGraph.");
                    }

                    return ((AngleGraph)graph).VectorValue;
                }
            }

            return null;
        }

        public List<SingleVectorGraphSignal> GetGraphsList()
        {
            List<SingleVectorGraphSignal> GraphsList = new List<SingleVectorGraphSignal>();

            SingleVectorGraphSignal graphData;
            // Each distinct code yields one SingleVectorGraphSignal that gathers the Data of every
            // graph with that code, indexed by attribute. Angle graphs contribute their Data,
            // which is only filled after FinalizeAngleGraphs.
            foreach (ParameterCode code in _GraphsCodes)
            {
                graphData = new SingleVectorGraphSignal();
                graphData.GraphCode = code;
                foreach (BasicGraph graph in _BasicGraphs)
                {
                    if (graph.GraphCode.Equals(code))
                    {
                        graphData[graph.Attribute] = graph.Data;
                    }
                }

                GraphsList.Add(graphData);
            }

            return GraphsList;
        }

        #endregion
        

    }
}
