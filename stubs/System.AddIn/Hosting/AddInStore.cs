// Stand-in for the .NET Framework's System.AddIn (Mono has none): the host's entry to the pipeline. Update
// and UpdateAddIns scan the folders again (see PipelineStore: no store file is written, what was found is
// kept in memory); Rebuild is the same scan. They return the problems met, as the framework does.
using System.Collections.ObjectModel;

namespace System.AddIn.Hosting
{
    public static class AddInStore
    {
        public static string[] Update(PipelineStoreLocation location)
        {
            return Update(ApplicationBase(location));
        }

        public static string[] Update(string pipelineRootFolderPath)
        {
            return PipelineStore.UpdatePipeline(pipelineRootFolderPath);
        }

        public static string[] UpdateAddIns(string addInsFolderPath)
        {
            return PipelineStore.UpdateAddIns(addInsFolderPath);
        }

        public static string[] Rebuild(string pipelineRootFolderPath)
        {
            return PipelineStore.UpdatePipeline(pipelineRootFolderPath);
        }

        public static string[] RebuildAddIns(string addInsFolderPath)
        {
            return PipelineStore.UpdateAddIns(addInsFolderPath);
        }

        /// <summary>
        /// The add-ins of the given folders (and of the root's AddIns folder) that a pipeline of the root
        /// connects to the host view <paramref name="hostViewOfAddIn"/>: one token per add-in and pipeline.
        /// </summary>
        public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath, params string[] addInFolderPaths)
        {
            return PipelineStore.FindAddIns(hostViewOfAddIn, pipelineRootFolderPath, addInFolderPaths);
        }

        public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, PipelineStoreLocation location, params string[] addInFolderPaths)
        {
            return FindAddIns(hostViewOfAddIn, ApplicationBase(location), addInFolderPaths);
        }

        private static string ApplicationBase(PipelineStoreLocation location)
        {
            if (location != PipelineStoreLocation.ApplicationBase)
            {
                throw new ArgumentException("Unknown pipeline store location " + location, "location");
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
