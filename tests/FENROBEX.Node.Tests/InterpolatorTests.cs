using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace FENROBEX.Node.Tests
{
    public class InterpolatorTests
    {
        // The graph composers' Interpolator is internal to FENROBEX.Node.
        private static readonly Type Interpolator = Type.GetType("FENROBEX.Node.DataComposers.GraphComposer.Interpolator, FENROBEX.Node", true);

        private static object Call(object target, string name, Type[] types, params object[] args)
        {
            var run = Task.Run(() => Interpolator.GetMethod(name, types).Invoke(target, args));
            Assert.True(run.Wait(TimeSpan.FromSeconds(10)), name + " did not return");
            return run.Result;
        }

        [Fact]
        public void ReSampleTakesATimeOnAnIntervalEdgeFromTheNextInterval()
        {
            var times = new List<long> { 5, 10, 15 };
            var doubles = Call(null, "ReSample", new[] { typeof(List<double>), typeof(List<long>), typeof(List<long>), typeof(List<long>) },
                new List<double> { 1, 2 }, new List<long> { 0, 10 }, new List<long> { 10, 20 }, times);
            Assert.Equal(new List<double> { 1, 2, 2 }, doubles);
            var floats = Call(null, "ReSample", new[] { typeof(List<float>), typeof(List<long>), typeof(List<long>) },
                new List<float> { 1, 2 }, new List<long> { 0, 10, 20 }, times);
            Assert.Equal(new List<float> { 1, 2, 2 }, floats);
        }

        [Fact]
        public void GuideGroupsIgnoreALeadingNaNAndAverageWhenNaNIsKept()
        {
            object ignoring = Activator.CreateInstance(Interpolator, true);
            var data = new float[] { float.NaN, float.NaN, 5 };
            Assert.Equal(new[] { 5f }, Call(ignoring, "InterpolateMaxByGuide", new[] { typeof(float[]), typeof(int[]) }, data, new[] { 3 }));
            Assert.Equal(new[] { 5f }, Call(ignoring, "InterpolateMinByGuide", new[] { typeof(float[]), typeof(int[]) }, data, new[] { 3 }));

            object keeping = Activator.CreateInstance(Interpolator, true);
            Interpolator.GetProperty("IsIgnoreNaN").SetValue(keeping, false);
            Assert.Equal(new[] { 2f }, Call(keeping, "InterpolateAvarageByGuide", new[] { typeof(float[]), typeof(long[]), typeof(int[]) },
                new float[] { 1, 3 }, new long[] { 0, 10 }, new[] { 1 }));
        }
    }
}
