// Stand-in for the Teamcenter SOA client's strong object factory (a host system that can't be had
// here): constructors registered by type name, used to create the objects of a server response.
using System;
using System.Collections.Generic;
using System.Reflection;
using Teamcenter.Soa.Client.Model.Strong;

namespace Teamcenter.Soa.Client.Model
{
    public class StrongObjectFactory
    {
        protected static readonly Dictionary<string, ConstructorInfo> objConstructorMap = new Dictionary<string, ConstructorInfo>();

        /// <summary>
        /// Registers the strong classes of this assembly.
        /// </summary>
        public static void Init()
        {
            lock (objConstructorMap)
            {
                Type[] argsTypes = new Type[] { typeof(SoaType), typeof(string) };
                foreach (Type type in new[] { typeof(ImanRelation), typeof(Dataset), typeof(Awb0ConditionalElement), typeof(ExportTemplate), typeof(ExportTemplateMaster), typeof(ExportTemplateMasterS), typeof(ExportTemplateRevision), typeof(ExportTemplateRevisionMaster), typeof(ExportTemplateRevMasterS) })
                    objConstructorMap[type.Name] = type.GetConstructor(argsTypes);
            }
        }

        /// <summary>
        /// Creates the object of a type by its registered constructor, a plain ModelObject when none is registered.
        /// </summary>
        public static ModelObject CreateObject(SoaType type, string uid)
        {
            ConstructorInfo constructor;
            lock (objConstructorMap)
                objConstructorMap.TryGetValue(type.Name, out constructor);
            return constructor == null ? new ModelObject(type, uid) : (ModelObject)constructor.Invoke(new object[] { type, uid });
        }
    }
}
