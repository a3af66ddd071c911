// Stand-in for FairyGUI: UIPackage. A package is a folder of views, <Resources>/FGUI/<Package>/<Component>.xml,
// each read on first use; objects are built from them by ViewBuilder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
        private readonly Dictionary<string, XElement> _views = new Dictionary<string, XElement>();
        private readonly Dictionary<string, bool> _exists = new Dictionary<string, bool>();

        public string name { get; private set; }
        internal string folder;

        internal static string ResourcesRoot => Path.Combine(AppContext.BaseDirectory, "Resources");

        // "FGUI/MainPackage" names the folder <Resources>/FGUI/MainPackage (an absolute path is used as is).
        public static UIPackage AddPackage(string descFilePath)
        {
            string trimmed = descFilePath.TrimEnd('/', '\\');
            string pkgName = Path.GetFileName(trimmed);
            if (_packages.TryGetValue(pkgName, out var existing)) return existing;
            string dir = Path.IsPathRooted(trimmed) ? trimmed : Path.Combine(ResourcesRoot, trimmed);
            if (!Directory.Exists(dir))
                throw new Exception("FairyGUI: Cannot load ui package in '" + descFilePath + "' (no folder " + dir + ")");
            var pkg = new UIPackage { name = pkgName, folder = dir };
            _packages[pkgName] = pkg;
            return pkg;
        }

        public static UIPackage GetByName(string name)
        {
            if (name == null) return null;
            _packages.TryGetValue(name, out var pkg);
            return pkg;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            var pkg = GetByName(pkgName);
            if (pkg == null)
            {
                // FairyGUI's UIPackage.CreateObject returns null for a package that was not added
                // without logging anything; this stub also logs a warning.
                Debug.LogWarning("FairyGUI: package not added: " + pkgName);
                return null;
            }
            return pkg.CreateObject(resName);
        }

        public GObject CreateObject(string resName)
        {
            if (!HasView(resName))
            {
                Debug.LogWarning("FairyGUI: resource not found: " + resName + " in " + name);
                return null;
            }
            return ViewBuilder.Build(this, resName, 0);
        }

        public static GObject CreateObjectFromURL(string url)
        {
            if (!ParseURL(url, out var pkg, out string res))
            {
                Debug.LogWarning("FairyGUI: resource not found: " + url);
                return null;
            }
            return pkg.CreateObject(res);
        }

        // Names the package item; art that has no view is named just the same.
        public static string GetItemURL(string pkgName, string resName)
        {
            // FairyGUI builds this URL from the package and item ids and returns null for an item
            // the package lacks; this stub builds it from the names and never checks them.
            if (string.IsNullOrEmpty(pkgName) || string.IsNullOrEmpty(resName)) return null;
            return "ui://" + pkgName + "/" + resName;
        }

        internal static bool ViewExists(string url)
        {
            return ParseURL(url, out var pkg, out string res) && pkg.HasView(res);
        }

        // "ui://Package/Component" of an added package.
        internal static bool ParseURL(string url, out UIPackage pkg, out string res)
        {
            pkg = null;
            res = null;
            if (string.IsNullOrEmpty(url) || !url.StartsWith("ui://")) return false;
            string rest = url.Substring(5);
            int slash = rest.IndexOf('/');
            if (slash <= 0) return false;
            pkg = GetByName(rest.Substring(0, slash));
            res = rest.Substring(slash + 1);
            return pkg != null && res.Length > 0;
        }

        internal string URLOf(string res)
        {
            return "ui://" + name + "/" + res;
        }

        private string PathOf(string res)
        {
            return Path.Combine(folder, res + ".xml");
        }

        internal bool HasView(string res)
        {
            if (string.IsNullOrEmpty(res) || res.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
            if (!_exists.TryGetValue(res, out bool ok))
            {
                ok = File.Exists(PathOf(res));
                _exists[res] = ok;
            }
            return ok;
        }

        // The parsed view, cached after the first read.
        internal XElement LoadView(string res)
        {
            if (_views.TryGetValue(res, out var root)) return root;
            string path = PathOf(res);
            try
            {
                root = XDocument.Load(path, LoadOptions.SetLineInfo).Root;
            }
            catch (Exception e)
            {
                throw new Exception("FairyGUI stand-in: cannot read view " + path + ": " + e.Message, e);
            }
            _views[res] = root;
            return root;
        }
    }
}
