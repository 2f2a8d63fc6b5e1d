// Stand-in for Windows Installer and its custom action host, which are not on this machine.
// It runs one custom action the way the installer does, through DTF's own CustomActionProxy,
// answers the installer calls that the action makes from an in-memory property table and
// records, and prints each log message as one line on standard output.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Deployment.WindowsInstaller;

namespace FTM.MsiHost
{
    public static class MsiHost
    {
        private const int SessionHandle = 1;
        private const int VT_I4 = 3;
        private const int VT_LPWSTR = 31;
        private const int ERROR_INVALID_FUNCTION = 1;

        private static readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private static readonly Dictionary<int, string[]> _records = new Dictionary<int, string[]>();
        private static readonly IntPtr _response = Marshal.AllocHGlobal(4 * 2 * IntPtr.Size);
        private static IntPtr _responseString = IntPtr.Zero;
        private static int _nextHandle = SessionHandle + 1;
        // Kept for as long as actions run; DTF calls back through a pointer to it.
        private static readonly Delegate _remoteInvoke = Delegate.CreateDelegate(
            typeof(Session).Assembly.GetType("Microsoft.Deployment.WindowsInstaller.MsiRemoteInvoke"),
            typeof(MsiHost).GetMethod(nameof(Invoke), BindingFlags.NonPublic | BindingFlags.Static));

        public static int Main(string[] args)
        {
            var result = RunAction(args[0], args.Length > 1 ? args[1] : string.Empty);
            Console.WriteLine(result);
            return result == ActionResult.Success ? 0 : 1;
        }

        /// <summary>
        /// Runs the custom action FTM.Custom.CustomActions.{method} with the given CustomActionData.
        /// </summary>
        public static ActionResult RunAction(string method, string customActionData)
        {
            _properties["CustomActionData"] = customActionData;
            MethodInfo proxy = typeof(Session).Assembly.GetType("Microsoft.Deployment.WindowsInstaller.CustomActionProxy")
                .GetMethod("InvokeCustomAction", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            object result = proxy.Invoke(null, new object[]
            {
                SessionHandle,
                "FTM.CustomActions!FTM.Custom.CustomActions." + method,
                Marshal.GetFunctionPointerForDelegate(_remoteInvoke)
            });
            return (ActionResult)(int)result;
        }

        private static void Invoke(int id, IntPtr request, out IntPtr response)
        {
            response = _response;
            SetInt(0, 0);
            switch (id)
            {
                case 1: // MsiCloseHandle
                    _records.Remove(GetInt(request, 0));
                    break;
                case 2: // MsiCreateRecord
                    _records[_nextHandle] = new string[GetInt(request, 0) + 1];
                    SetInt(0, _nextHandle++);
                    break;
                case 18: // MsiGetProperty
                    string value;
                    _properties.TryGetValue(GetString(request, 1), out value);
                    SetString(1, value ?? string.Empty);
                    break;
                case 22: // MsiProcessMessage
                    // Only field 0 is printed as it stands, whatever the message type, and the
                    // call always answers 1. Windows Installer instead formats the record with
                    // field 0 as its template and routes it by type to the log or the user
                    // interface.
                    Console.WriteLine(_records[GetInt(request, 2)][0]);
                    SetInt(0, 1);
                    break;
                case 25: // MsiRecordGetFieldCount
                    SetInt(0, _records[GetInt(request, 0)].Length - 1);
                    break;
                case 32: // MsiRecordSetString
                    _records[GetInt(request, 0)][GetInt(request, 1)] = GetString(request, 2);
                    break;
                default:
                    // Every other call fails here with ERROR_INVALID_FUNCTION, while Windows
                    // Installer serves it, so an action that sets properties or reads tables gets
                    // that error in this host.
                    SetInt(0, ERROR_INVALID_FUNCTION);
                    break;
            }
        }

        private static IntPtr Field(IntPtr buffer, int index)
        {
            return buffer + index * 2 * IntPtr.Size;
        }

        private static int GetInt(IntPtr request, int index)
        {
            return Marshal.ReadInt32(Field(request, index) + IntPtr.Size);
        }

        private static string GetString(IntPtr request, int index)
        {
            return Marshal.PtrToStringUni(Marshal.ReadIntPtr(Field(request, index) + IntPtr.Size));
        }

        private static void SetInt(int index, int value)
        {
            Marshal.WriteInt32(Field(_response, index), VT_I4);
            Marshal.WriteInt32(Field(_response, index) + IntPtr.Size, value);
        }

        private static void SetString(int index, string value)
        {
            Marshal.FreeHGlobal(_responseString);
            _responseString = Marshal.StringToHGlobalUni(value);
            Marshal.WriteInt32(Field(_response, index), VT_LPWSTR);
            Marshal.WriteIntPtr(Field(_response, index) + IntPtr.Size, _responseString);
        }
    }
}
