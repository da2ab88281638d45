// Stand-in for the CookComputing.XmlRpc library, which no package registry serves.
// Only what MisaLioXmlRpc calls: the method and missing-mapping attributes, the fault exception,
// and XmlRpcProxyGen, whose proxies send real XML-RPC methodCall requests over HTTP(S).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CookComputing.XmlRpc
{
	public enum MappingAction
	{
		Ignore,
		Error
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class XmlRpcMethodAttribute : Attribute
	{
		public XmlRpcMethodAttribute(string method) { Method = method; }
		public string Method { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Struct | AttributeTargets.Class)]
	public class XmlRpcMissingMappingAttribute : Attribute
	{
		public XmlRpcMissingMappingAttribute(MappingAction action) { Action = action; }
		public MappingAction Action { get; private set; }
	}

	// Serializable: the exception crosses the proxy's remoting boundary.
	[Serializable]
	public class XmlRpcFaultException : Exception
	{
		public XmlRpcFaultException(int faultCode, string faultString) : base(faultString)
		{
			FaultCode = faultCode;
			FaultString = faultString;
		}

		protected XmlRpcFaultException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			FaultCode = info.GetInt32("FaultCode");
			FaultString = Message;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("FaultCode", FaultCode);
		}
		public int FaultCode { get; private set; }
		public string FaultString { get; private set; }
	}

	/// <summary>
	/// Creates an object implementing T whose methods call the XML-RPC method named in their
	/// XmlRpcMethod attribute at Url.
	/// </summary>
	public static class XmlRpcProxyGen
	{
		public static T Create<T>(string url)
		{
			return (T)new XmlRpcProxy(typeof(T), url).GetTransparentProxy();
		}
	}

	class XmlRpcProxy : RealProxy
	{
		private readonly string url;

		public XmlRpcProxy(Type type, string url) : base(type) { this.url = url; }

		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			var method = (MethodInfo)call.MethodBase;
			try
			{
				var name = method.GetCustomAttribute<XmlRpcMethodAttribute>().Method;
				return new ReturnMessage(Call(name, call.Args, method.ReturnType), null, 0, call.LogicalCallContext, call);
			}
			catch (Exception ex)
			{
				return new ReturnMessage(ex, call);
			}
		}

		private object Call(string name, object[] args, Type returnType)
		{
			var body = new XDocument(new XElement("methodCall",
				new XElement("methodName", name),
				new XElement("params", args.Select(a => new XElement("param", Serialize(a))))));
			var request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "POST";
			request.ContentType = "text/xml";
			using (var stream = request.GetRequestStream())
				body.Save(stream);
			XDocument response;
			using (var answer = request.GetResponse())
			using (var stream = answer.GetResponseStream())
				response = XDocument.Load(stream);
			var fault = response.Root.Element("fault");
			if (fault != null)
			{
				var members = Members(fault.Element("value"));
				throw new XmlRpcFaultException((int)Deserialize(members["faultCode"], typeof(int)),
					(string)Deserialize(members["faultString"], typeof(string)));
			}
			if (returnType == typeof(void))
				return null;
			return Deserialize(response.Root.Element("params").Element("param").Element("value"), returnType);
		}

		private static XElement Serialize(object value)
		{
			XElement content;
			if (value is string)
				content = new XElement("string", value);
			else if (value is bool)
				content = new XElement("boolean", (bool)value ? "1" : "0");
			else if (value is int)
				content = new XElement("int", value);
			else if (value is double)
				content = new XElement("double", ((double)value).ToString(CultureInfo.InvariantCulture));
			else if (value is Array)
				content = new XElement("array", new XElement("data", ((Array)value).Cast<object>().Select(Serialize)));
			else
				content = new XElement("struct", value.GetType().GetFields()
					.Where(f => f.GetValue(value) != null)
					.Select(f => new XElement("member", new XElement("name", f.Name), Serialize(f.GetValue(value)))));
			return new XElement("value", content);
		}

		private static Dictionary<string, XElement> Members(XElement value)
		{
			return value.Element("struct").Elements("member")
				.ToDictionary(m => (string)m.Element("name"), m => m.Element("value"));
		}

		private static object Deserialize(XElement value, Type type)
		{
			var content = value.Elements().FirstOrDefault();
			// A value without a type element is a string.
			var text = content == null ? value.Value : content.Value;
			if (type == typeof(string))
				return text;
			if (type == typeof(int))
				return int.Parse(text, CultureInfo.InvariantCulture);
			if (type == typeof(bool))
				return text.Trim() == "1";
			if (type == typeof(double))
				return double.Parse(text, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				var items = content.Element("data").Elements("value").ToList();
				var array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(Deserialize(items[i], type.GetElementType()), i);
				return array;
			}
			var members = Members(value);
			object result = Activator.CreateInstance(type);
			foreach (var field in type.GetFields())
			{
				XElement member;
				if (members.TryGetValue(field.Name, out member))
					field.SetValue(result, Deserialize(member, field.FieldType));
				else
				{
					var mapping = field.GetCustomAttribute<XmlRpcMissingMappingAttribute>();
					// In this stub a missing member without an Ignore mapping throws
					// FormatException. XML-RPC.NET throws its XmlRpcTypeMismatchException instead.
					if (mapping == null || mapping.Action != MappingAction.Ignore)
						throw new FormatException(String.Format("Struct member {0} of {1} is missing", field.Name, type.Name));
				}
			}
			return result;
		}
	}
}
