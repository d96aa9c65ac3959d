/*
 * Lists the card self-assignment confirm methods with localized display names. It exposes them as
 * a list, as a JSON array of method/name objects, or as the device's preferred default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
	public class CardAssignmentConfirmMethodHelper
	{

		public static List<CardAssignmentConfirmMethod> GetCardAssignmentConfirmMethods(IDevice device)
		{
			List<CardAssignmentConfirmMethod> methodsAndNames = new List<CardAssignmentConfirmMethod>();
			// Adds one entry per enum value, in the order Enum.GetValues returns them, which is by
			// underlying value.
			foreach (EHpPanelCardAssignmentConfirmMethod method in Enum.GetValues(typeof(EHpPanelCardAssignmentConfirmMethod)))
			{
				methodsAndNames.Add(new CardAssignmentConfirmMethod
				{
					Method = method,
					name = GetStringFromType(method)
				});
			}

			return methodsAndNames;
		}

		private static String GetStringFromType(EHpPanelCardAssignmentConfirmMethod method)
		{
			switch (method)
			{
				// Enum values without a text key get an empty name rather than an exception.
				default:
					return String.Empty;
				case EHpPanelCardAssignmentConfirmMethod.UsernamePassword:
					return Text.GetText("hp.panel.setting.card.assign.method.username_password");

				case EHpPanelCardAssignmentConfirmMethod.Pin:
					return Text.GetText("hp.panel.setting.card.assign.method.pin");
			}
		}

		public static EHpPanelCardAssignmentConfirmMethod GetDefaultCardAssignConfirmMethod(IDevice device)
		{
			// Reads the preferred method from the device's HpOrNull object.
			return device.HpOrNull.CardSelfAssignmentConfirmMethodPrio;
		}

		public static JArray GetCardAssignmentConfirmMethodsAsJArray(IDevice device)
		{
			JArray jArray = new JArray();
			GetCardAssignmentConfirmMethods(device).ForEach((methodAndName) =>
			{
				jArray.Add(new JObject
				{
					{ "method", methodAndName.Method.ToString() },
					{ "name", methodAndName.name }
				});
			});

			// Fallback for an empty array. First throws InvalidOperationException if no
			// UsernamePassword entry exists.
			if (jArray.Count <= 0)
			{
				CardAssignmentConfirmMethod firstMethodAndName = GetCardAssignmentConfirmMethods(device).First(t => t.Method == EHpPanelCardAssignmentConfirmMethod.UsernamePassword);
				jArray.Add(new JObject
				{
					{ "method", firstMethodAndName.Method.ToString() },
					{ "name", firstMethodAndName.name }
				});
			}

			return jArray;
		}

		/// <summary>
		/// Pairs a method with its display name; the name field becomes the JSON "name" property.
		/// </summary>
		public struct CardAssignmentConfirmMethod
		{
			public EHpPanelCardAssignmentConfirmMethod Method;
			public String name;
		}
		
	}
}
