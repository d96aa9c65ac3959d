/*
 * Answers a client's start or check request. The posted JSON lists the job ids the client holds
 * locally, and each id still found in the database is echoed back in ValidJobIds. Public static
 * Config properties marked with ClientConfigAttribute are attached as name/value pairs. The same
 * Start object is reused as the reply, so FirstStart and JobId come back as the client sent them.
 */
using quaravan.Core.App;
using quaravan.Core.DB.Client;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace quaravan.Core.Client
{
	public class Start
	{
		public List<String> LocalJobIds { get; set; }
		public List<String> ValidJobIds { get; set; }
		public Boolean FirstStart { get; set; }
		public String JobId { get; set; }
		public List<PropertyMapping> ClientConfigs { get; set; }

		public static JObject Check( IClient client, String body )
		{
			Start jsonStart = JsonConvert.DeserializeObject<Start>( body );

			if ( jsonStart.FirstStart )
			{
				Logger.General().Info( client.Id, "FirstStart of " + client.HostName );
			}
			else
			{
				Logger.General().Info( client.Id, "Check of " + client.HostName );
			}

			// Ids with no job in the database are left out of ValidJobIds, and a null LocalJobIds
			// yields an empty list.
			jsonStart.ValidJobIds = new List<String>();
			if ( jsonStart.LocalJobIds != null )
			{
				foreach ( String jobId in jsonStart.LocalJobIds )
				{
					IJob job = DataBase.JobFactory.FindByJobId( jobId );
					if ( job != null )
					{
						jsonStart.ValidJobIds.Add( jobId );
					}
					else
					{
						Logger.General().Info( client.Id, "Found not valid job " + jobId + " on client " + client.HostName + ". Will be deleted at client." );
					}
				}
			}
			// Cleared so the reply does not echo the client's ids back. The object is then
			// serialized and reparsed to build the JObject.
			jsonStart.LocalJobIds = null;

			jsonStart.ClientConfigs = GetSelectedConfigProperties();

			return JObject.Parse( JsonConvert.SerializeObject( jsonStart ) );
		}

		/// <summary>
		/// Prepares a list of config properties whose values can be used on the clients.
		/// The client can use these properties to behave differently, such as opening a browser window for externally starting a login, where login is enabled on the server but disabled on the client.
		/// </summary>
		private static List<PropertyMapping> GetSelectedConfigProperties()
		{
			List<PropertyMapping> clientConfigs = new List<PropertyMapping>();

			PropertyInfo[] configProperties = typeof( Core.App.Config ).GetProperties( BindingFlags.Public | BindingFlags.Static );
			App.Config configInstance = new Core.App.Config();
			foreach ( PropertyInfo configProperty in configProperties )
			{
				if ( configProperty.GetCustomAttribute( typeof( ClientConfigAttribute ) ) != null )
				{
					// The properties are static, so reflection ignores the instance passed here
					// when reading the value.
					object propertyValue = configProperty.GetValue( configInstance );

					// Example: a property named ClientFoo is sent as Foo, while one without the
					// prefix keeps its full name.
					string clientPropertyName = configProperty.Name.StartsWith( "Client" ) ? configProperty.Name.Substring( "Client".Length ) : configProperty.Name;
					clientConfigs.Add( new PropertyMapping() { PropertyName = clientPropertyName, PropertyValue = propertyValue } );
				}
			}

			return clientConfigs;
		}

		public class PropertyMapping
		{
			public string PropertyName { get; set; }
			public object PropertyValue { get; set; }
		}

	}
}
