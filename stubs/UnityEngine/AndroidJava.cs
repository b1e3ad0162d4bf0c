// Stand-in for the Unity engine: AndroidJavaObject/AndroidJavaClass, the Android device; every call is recorded, startActivity logs its Intent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const string IntentClass = "android.content.Intent";
        public static readonly List<string> Calls = new List<string>();

        readonly string className;
        readonly string description;
        readonly string madeBy;
        string action, type, package;
        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        public AndroidJavaObject(string className, params object[] args)
            : this(className, className + "(" + Join(args) + ")", null)
        {
        }

        internal AndroidJavaObject(string className, string description, string madeBy)
        {
            this.className = className;
            this.description = description;
            this.madeBy = madeBy;
        }

        /// <summary>
        /// No Java runs. Each call is recorded in Calls and, outside the Intent methods,
        /// startActivity and getId, returns Default's value for the return type.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args, typeof(void));
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args, typeof(ReturnType));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args, typeof(ReturnType));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Calls.Add(className + "." + fieldName);
            return (FieldType)Default(typeof(FieldType), className + "." + fieldName, fieldName);
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            if (className != IntentClass)
            {
                return description;
            }
            string extraText = string.Join(", ", extras.Select(e => e.Key + "=" + e.Value).ToArray());
            return ("Intent action=" + action + " type=" + type + " package=" + package + " extras={" + extraText + "}")
                .Replace("\r", "\\r").Replace("\n", "\\n");
        }

        object Invoke(string methodName, object[] args, Type returnType)
        {
            args = args ?? new object[0];
            Calls.Add(className + "." + methodName + "(" + Join(args) + ")");
            if (className == IntentClass)
            {
                switch (methodName)
                {
                    case "setAction":
                        action = args[0] as string;
                        return this;
                    case "setType":
                        type = args[0] as string;
                        return this;
                    case "setPackage":
                        package = args[0] as string;
                        return this;
                    case "putExtra":
                        extras.Add(new KeyValuePair<string, object>((string)args[0], args[1]));
                        return this;
                    case "createChooser":
                        var chooser = new AndroidJavaObject(IntentClass, IntentClass, methodName) { action = "android.intent.action.CHOOSER" };
                        chooser.extras.Add(new KeyValuePair<string, object>("android.intent.extra.INTENT", args[0]));
                        chooser.extras.Add(new KeyValuePair<string, object>("android.intent.extra.TITLE", args.Length > 1 ? args[1] : null));
                        return chooser;
                }
            }
            // startActivity only logs its Intent. Nothing is launched.
            if (methodName == "startActivity")
            {
                Debug.Log(args.Length > 0 ? args[0] : null);
            }
            // Only getId on an object returned by getAdvertisingIdInfo gives a value: a GUID
            // hashed from the device id, the same on each run on one device, not a real
            // advertising id.
            if (methodName == "getId" && madeBy == "getAdvertisingIdInfo")
            {
                return AdvertisingId();
            }
            return Default(returnType, className + "." + methodName + "(" + Join(args) + ")", methodName);
        }

        /// <summary>
        /// Stands in for any Java result. void gives null, string an empty string, a wrapped object
        /// a new recording object named after the call, other value types their default and other
        /// reference types null.
        /// </summary>
        static object Default(Type returnType, string description, string member)
        {
            if (returnType == typeof(void))
            {
                return null;
            }
            if (returnType == typeof(string))
            {
                return string.Empty;
            }
            if (typeof(AndroidJavaObject).IsAssignableFrom(returnType))
            {
                return new AndroidJavaObject(description, description, member);
            }
            return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
        }

        static string AdvertisingId()
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("adid:" + SystemInfo.deviceUniqueIdentifier))).ToString();
            }
        }

        static string Join(object[] args)
        {
            return args == null ? string.Empty : string.Join(", ", args.Select(a => a == null ? "null" : a.ToString()).ToArray());
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className, className, null)
        {
        }
    }
}
