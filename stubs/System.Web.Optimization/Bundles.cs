// Stand-in for System.Web.Optimization: a bundle renders one tag for each file it includes,
// without joining or minifying them.
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> files = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; private set; }

        public IEnumerable<string> Files
        {
            get { return files; }
        }

        /// <summary>
        /// Paths are stored as given, while System.Web.Optimization expands wildcards and {version}
        /// patterns to the matching files.
        /// </summary>
        public Bundle Include(params string[] virtualPaths)
        {
            files.AddRange(virtualPaths);
            return this;
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath) { }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath) { }
    }

    public class BundleCollection : List<Bundle>
    {
        public Bundle GetBundleFor(string virtualPath)
        {
            return this.FirstOrDefault(b => b.Path == virtualPath);
        }
    }

    public static class BundleTable
    {
        private static readonly BundleCollection bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return bundles; }
        }
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
        }
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render("<script src=\"{0}\"></script>", paths);
        }
    }

    internal static class Tags
    {
        // A path that names a bundle gives the bundle's files, any other path itself.
        internal static IHtmlString Render(string tagFormat, string[] paths)
        {
            // When optimizations are on, System.Web.Optimization emits a single tag for the
            // bundle's versioned URL, but this stub never does.
            var tags = from path in paths
                       let bundle = BundleTable.Bundles.GetBundleFor(path)
                       from file in bundle != null ? bundle.Files : new[] { path }
                       select string.Format(tagFormat, HttpUtility.HtmlAttributeEncode(VirtualPathUtility.ToAbsolute(file)));
            return new HtmlString(string.Join(Environment.NewLine, tags));
        }
    }
}
