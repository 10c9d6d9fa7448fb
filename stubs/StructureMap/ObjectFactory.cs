// Stand-in for StructureMap 2.6's ObjectFactory and its XML configuration, which StructureMap 4
// dropped; the container work is handed on to StructureMap 4.7.1's Container.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace StructureMap
{
    public interface IInitializationExpression
    {
        void AddConfigurationFromXmlFile(string fileName);
    }

    public static class ObjectFactory
    {
        private static Container container = new Container();

        public static void Initialize(Action<IInitializationExpression> action)
        {
            var expression = new XmlInitializationExpression();
            action(expression);
            container = new Container(expression.Apply);
        }

        public static object GetInstance(Type pluginType)
        {
            return container.GetInstance(pluginType);
        }

        public static string WhatDoIHave()
        {
            return container.WhatDoIHave();
        }

        private class XmlInitializationExpression : IInitializationExpression
        {
            private readonly List<XElement> plugins = new List<XElement>();

            // Reads each <DefaultInstance PluginType="..." PluggedType="..."/> of the file; a relative
            // path is taken from the application's base directory.
            public void AddConfigurationFromXmlFile(string fileName)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                plugins.AddRange(XDocument.Load(path).Descendants("DefaultInstance"));
            }

            public void Apply(ConfigurationExpression x)
            {
                foreach (XElement plugin in plugins)
                {
                    x.For(Type.GetType((string)plugin.Attribute("PluginType"), true))
                     .Use(Type.GetType((string)plugin.Attribute("PluggedType"), true));
                }
            }
        }
    }
}
