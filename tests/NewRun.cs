using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>A new run of the program within the test process: the data folder set, the engine stand-in reset
/// (Host.Reset), and the statics a new process would start without: the SYLELIX singletons' instances and
/// init flags, Prefs' loaded flag and Quatatix SaveData's root.</summary>
static class NewRun
{
    public static string Dir() { return Path.Combine(Path.GetTempPath(), "jb-tests", Guid.NewGuid().ToString("N")); }

    public static void Start(string dir)
    {
        Environment.SetEnvironmentVariable("JUICYBLOCKS_DATA", dir);
        Host.Reset();
        var bases = new[] { typeof(SYLELIX.SingletonMono<>), typeof(SYLELIX.SingletonSO<>), typeof(SYLELIX.Singleton<>) };
        var types = typeof(OMPApp).Assembly.GetTypes()
            .Select(t => t.BaseType).Where(b => b != null && b.IsGenericType && bases.Contains(b.GetGenericTypeDefinition()))
            .Concat(new[] { typeof(SYLELIX.Prefs), typeof(Quatatix.Utils.SaveData) });
        foreach (var type in types)
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsInitOnly && !field.IsLiteral && (field.FieldType == typeof(bool) || field.Name.Contains("instance") || field.Name == "s_Root"))
                {
                    field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
                }
            }
        }
    }
}
