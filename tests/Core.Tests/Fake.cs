using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Core.Tests
{
    /// <summary>
    /// An object of interface T for the tests: properties keep what is set on them, methods answer
    /// with the function registered under their name (default value when none is).
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();

        public Fake() : base(typeof(T)) { }

        public T Object { get { return (T)GetTransparentProxy(); } }

        public Fake<T> Set(string property, object value)
        {
            properties[property] = value;
            return this;
        }

        public Fake<T> On(string method, Func<object[], object> answer)
        {
            methods[method] = answer;
            return this;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object result = null;
            if (method.Name.StartsWith("get_") && call.InArgCount == 0)
            {
                if (!properties.TryGetValue(method.Name.Substring(4), out result))
                    result = Default(method.ReturnType);
            }
            else if (method.Name.StartsWith("set_") && call.InArgCount == 1)
            {
                properties[method.Name.Substring(4)] = call.InArgs[0];
            }
            else if (method.Name == "Equals" && call.InArgCount == 1 && !methods.ContainsKey("Equals"))
            {
                // Unless a test answers it, an object equals only itself, as the stored ones do.
                result = ReferenceEquals(GetTransparentProxy(), call.InArgs[0]);
            }
            else
            {
                Func<object[], object> answer;
                result = methods.TryGetValue(method.Name, out answer) ? answer(call.Args) : Default(method.ReturnType);
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private static object Default(Type type)
        {
            return type != typeof(void) && type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
