/*
 * Represents a PTZ command and converts it to and from a single PtzCommand XML element. TryParse
 * reads the command type, the numeric and string arguments, the two user GUIDs and the camera id
 * from attributes. It returns false with a null result when the XML, the type, a number or a GUID
 * cannot be read. ToString writes the same attributes. It stores each user GUID as base64 of the
 * GUID's UTF-8 text. Equality and hashing cover all seven properties.
 */
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Lantedor.StreamManagement
{
	public class PtzCommand
	{
		private const string Argument1Attribute = "Arg1";
		private const string Argument2Attribute = "Arg2";
		private const string Argument3Attribute = "Arg3";
		private const string CommandElement = "PtzCommand";
		private const string CommandTypeAttribute = "Type";
		private const string UserGuidAttribute = "UserGuid";
		private const string UserAppGuidAttribute = "UserAppGuid";
		private const string CameraIdAttribute = "CameraId";
		/// <summary>
		/// Cached enum type used by Enum.IsDefined and Enum.Parse in TryParse.
		/// </summary>
		private static readonly Type s_ptzCommandType = typeof(PtzCommandType);
		//argument to be sent with the command.  see the PtzCommandType enum .
		public int Argument1
		{
			get;
			set;
		}

		public int Argument2
		{
			get;
			set;
		}

		public string Argument3
		{
			get;
			set;
		}

		//guid of the user. 
		public Guid UserGuid
		{
			get;
			set;
		}
		//guid of the user application  (Security Center Control Client).
		public Guid UserAppGuid
		{
			get;
			set;
		}
		//type of command
		public PtzCommandType CommandType
		{
			get;
			set;
		}

		public Guid EncoderId
		{
			get;
			set;
		}

		/// <summary>
		/// Starts as InvalidCommand, which ToString refuses to serialize.
		/// </summary>
		public PtzCommand()
		{
			CommandType = PtzCommandType.InvalidCommand;
		}

		/// <summary>
		/// encoderId defaults to Guid.Empty; the user GUIDs stay empty.
		/// </summary>
		public PtzCommand(PtzCommandType commandType, int arg1, int arg2, Guid encoderId = new Guid())
		{
			CommandType = commandType;
			Argument1 = arg1;
			Argument2 = arg2;
			EncoderId = encoderId;
		}

		public PtzCommand(PtzCommandType commandType, int arg1, int arg2, string arg3, Guid encoderId = new Guid())
		{
			CommandType = commandType;
			Argument1 = arg1;
			Argument2 = arg2;
			Argument3 = arg3;
			EncoderId = encoderId;
		}

		//copy contructor
		protected PtzCommand(PtzCommand copy)
		{
			CommandType = copy.CommandType;
			Argument1 = copy.Argument1;
			Argument2 = copy.Argument2;
			Argument3 = copy.Argument3;
			EncoderId = copy.EncoderId;
			UserGuid = copy.UserGuid;
			UserAppGuid = copy.UserAppGuid;
		}

		public static bool TryParse(string xmlPtzCommand, out PtzCommand ptzCommand)
		{
			bool success = false;
			ptzCommand = null;
			try
			{
			var xElement = XDocument.Parse(xmlPtzCommand).Element(CommandElement);
			if (xElement != null)
			{
				var attribute = xElement.Attribute(CommandTypeAttribute);
				if (attribute != null)
				{
					string commandType = attribute.Value.Trim();
					// Enum.IsDefined with a string matches enum names case-sensitively. A numeric
					// type such as "3" or a lower-cased name is therefore rejected.
					if (commandType.Length > 0 && Enum.IsDefined(s_ptzCommandType, commandType))
					{
						ptzCommand = new PtzCommand { CommandType = (PtzCommandType)Enum.Parse(s_ptzCommandType, commandType) };
						var xAttribute1 = xElement.Attribute(Argument1Attribute);
						var xAttribute2 = xElement.Attribute(Argument2Attribute);
						var xAttribute3 = xElement.Attribute(Argument3Attribute);
						// An empty Arg1 or Arg2 leaves 0. Text such as "abc" raises
						// FormatException, and a value beyond Int32 raises OverflowException; both
						// are caught below and fail the parse.
						if (xAttribute1 != null && xAttribute1.Value.Length > 0) ptzCommand.Argument1 = Convert.ToInt32(xAttribute1.Value);
						if (xAttribute2 != null && xAttribute2.Value.Length > 0) ptzCommand.Argument2 = Convert.ToInt32(xAttribute2.Value);
						// Arg3 is kept even when empty, unlike the numeric arguments.
						if (xAttribute3 != null) ptzCommand.Argument3 = xAttribute3.Value;

						var xAttributeUserGuid = xElement.Attribute(UserGuidAttribute);
						if (xAttributeUserGuid != null && xAttributeUserGuid.Value.Length > 0)
						{
							// Reverses the encoding used by ToString: base64 to UTF-8 text to
							// Guid. Bad base64 or GUID text raises FormatException and fails the
							// whole parse.
							var decoded = Convert.FromBase64String(xAttributeUserGuid.Value);
							var xmlDecoded = Encoding.UTF8.GetString(decoded);
							ptzCommand.UserGuid = new Guid(xmlDecoded);
						}
						var xAttributeUserAppGuid = xElement.Attribute(UserAppGuidAttribute);
						if (xAttributeUserAppGuid != null && xAttributeUserAppGuid.Value.Length > 0)
						{
							var decoded = Convert.FromBase64String(xAttributeUserAppGuid.Value);
							var xmlDecoded = Encoding.UTF8.GetString(decoded);
							ptzCommand.UserAppGuid = new Guid(xmlDecoded);
						}
						var xAttributeCameraId = xElement.Attribute(CameraIdAttribute);
						if (xAttributeCameraId != null)
						{
							// Unlike the user GUIDs, CameraId is parsed even when empty, so an
							// empty attribute fails the parse.
							ptzCommand.EncoderId = Guid.Parse(xAttributeCameraId.Value);
						}
						// Success is set only after every present attribute has been read. Any
						// caught exception resets ptzCommand to null.
						success = true;
					}
				}
			}
			}
			catch (XmlException) { ptzCommand = null; }
			catch (FormatException) { ptzCommand = null; }
			catch (OverflowException) { ptzCommand = null; }
			return success;
		}

		public override string ToString()
		{
			if (CommandType == PtzCommandType.InvalidCommand)
				throw new InvalidOperationException("Cannot create a Ptz command xml string when the type is set to InvalidCommand");
			// The type is written as its enum name, which TryParse's name check accepts.
			var xElement = new XElement(CommandElement, new XAttribute(CommandTypeAttribute, CommandType));
			xElement.Add(new XAttribute(Argument1Attribute, Argument1));
			xElement.Add(new XAttribute(Argument2Attribute, Argument2));
			// An empty Arg3 is omitted, so it parses back as null. The round trip then no longer
			// satisfies Equals, which compares strings exactly.
			if (!string.IsNullOrEmpty(Argument3)) xElement.Add(new XAttribute(Argument3Attribute, Argument3));

			// The local named userAppGuid holds the UserGuid text and goes into the UserGuid
			// attribute; the next pair works the other way round. Both user GUIDs are always
			// written, even when empty.
			var userAppGuid = UserGuid.ToString();
			xElement.Add(new XAttribute(UserGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userAppGuid))));
			var userGuid = UserAppGuid.ToString();
			xElement.Add(new XAttribute(UserAppGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userGuid))));
			// EncoderId is always written, as plain GUID text, under the CameraId attribute.
			xElement.Add(new XAttribute(CameraIdAttribute, EncoderId.ToString()));
			return xElement.ToString();
		}

		#region Equality Members

		public override bool Equals(object obj)
		{
			return (obj is PtzCommand) && Equals((PtzCommand)obj);
		}

		public bool Equals(PtzCommand other)
		{
			return other != null &&
					CommandType == other.CommandType &&
					Argument1 == other.Argument1 &&
					Argument2 == other.Argument2 &&
					Argument3 == other.Argument3 &&
					EncoderId == other.EncoderId &&
					UserGuid == other.UserGuid &&
					UserAppGuid == other.UserAppGuid;
		}

		public override int GetHashCode()
		{
			// The anonymous type combines the same seven values that Equals compares, keeping
			// equal commands on equal hashes.
			return new { CommandType, Argument1, Argument2, Argument3, EncoderId, UserGuid, UserAppGuid }.GetHashCode();
		}

		#endregion Equality Members
	}
}
