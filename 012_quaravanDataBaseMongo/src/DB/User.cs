/*
 * Wraps one user BsonDocument of the collection named by CollectionName and exposes its fields as
 * typed properties, with list fields such as aliases, email aliases, cards, roles and
 * authentification entries editable in place. Reads go through the base-class getters with
 * defaults, and scalar setters go through SetString, SetBool, SetDateTime or SetSortableString.
 * List edits change the in-memory bson first and then hand the same change to UpdateElement,
 * PushElement or PullElement. Several getters clamp stored enum values by the pro flag or product.
 * The nested settings wrappers are built lazily around this user and cached.
 */
#pragma warning disable 1591

namespace quaravan.DataBase.Mongo.DB
{
	#region using

	using Core;
	using Core.App;
	using Core.DB;
	using Core.DB.NestedBson;
	using Core.Util;
	using MongoDB.Bson;
	using MongoDB.Driver;
	using ToolBox.Misc;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	#endregion

	/// <summary>
	/// Fabrik für Benutzer, DB-Objekte: <see cref="User"/>
	/// </summary>
	public sealed partial class UserFactory : IUserFactory, Misc.PaginatedList.PaginatedListStrategy, Misc.ComplexList.IComplexListStrategy, Misc.SelectionBox.SelectionBoxStrategy
	{
		#region DB-Objekte

		/// <summary>
		/// Überschrieben, um neue DB-Methoden anzubieten bzw. zu ändern.
		/// </summary>
		private sealed partial class User : DBBson, IUser, IPrintSettings
		{
			#region Konstruktoren & Destruktoren

			/// <summary>
			/// Missing top-level containers are added only to the in-memory bson and passed to no
			/// update call, so later list code can call AsBsonArray on these keys without a
			/// Contains check. Keys already present keep their values. Neither "authentification"
			/// nor "multi_user_copies" is added here; AddEmailForAuthentification and
			/// AddMultiUserCopy create those on demand.
			/// </summary>
			internal User( BsonDocument userBson )
				: base( userBson, CollectionName )
			{
				if ( !bson.Contains( "aliases" ) )
					bson.Add( "aliases", new BsonArray() );
				if ( !bson.Contains( "balance" ) )
					bson.Add( "balance", new BsonDocument() );
				if ( !bson.Contains( "email_aliases" ) )
					bson.Add( "email_aliases", new BsonArray() );
				if ( !bson.Contains( "quota" ) )
					bson.Add( "quota", new BsonDocument() );
				if ( !bson.Contains( "cards" ) )
					bson.Add( "cards", new BsonArray() );
				if ( !bson.Contains( "login" ) )
					bson.Add( "login", new BsonDocument() );
				if ( !bson.Contains( "project" ) )
					bson.Add( "project", new BsonDocument() );
				if ( !bson.Contains( "ewb" ) )
					bson.Add( "ewb", new BsonDocument() );
				if ( !bson.Contains( "teamprint" ) )
					bson.Add( "teamprint", new BsonDocument() );
				if ( !bson.Contains( "roles" ) )
					bson.Add( "roles", new BsonArray() );
			}

			#endregion

			#region Eigenschaften

			/// <summary>
			/// der Space-Kurzname des Users, z.b. LDAP-Name
			/// </summary>
			public string Name
			{
				get { return GetAsString( "name" ); }
				set { SetSortableString( "name", value ); }
			}

			/// <summary>
			/// der Benutzername, wenn vom Space-System abweichend
			/// </summary>
			public string NameShort
			{
				get { return GetAsString( "name_short" ); }
				set { SetString( "name_short", value ); }
			}

			public List<string> Aliases
			{
				get { return GetListOfStrings( "aliases" ); }
			}

			/// <summary>
			/// UPN aus dem AD oder Azure AD
			/// </summary>
			public string UserPrincipalName
			{
				get { return GetAsString( "upn" ); }
				set { SetSortableString( "upn", value ); }
			}

			public string Fullname
			{
				get { return GetAsString( "fullname" ); }
				set { SetSortableString( "fullname", value ); }
			}

			public string PrimaryEmail
			{
				get { return GetAsString( "email" ); }
				set { SetSortableString( "email", value ); }
			}

			public string DistinguishedName
			{
				get { return GetAsString( "distinguishedName" ); }
				set { SetString( "distinguishedName", value ); }
			}

			public string AzureAdObjectId
			{
				get { return GetAsString( "azure_ad_object_id" ); }
				set { SetString( "azure_ad_object_id", value ); }
			}

			public string RefreshToken
			{
				get { return GetAsString( "refresh_token" ); }
				set { SetString( "refresh_token", value ); }
			}

			/// <summary>
			/// The primary email comes first when non-empty, followed by the email aliases sorted
			/// with the default string comparer; primary "z@x" with aliases ["c@x", "b@x"] gives
			/// ["z@x", "b@x", "c@x"].
			/// </summary>
			public List<string> EmailAddresses
			{
				get
				{
					List<string> retValue = new List<string>();
					string primaryEmail = PrimaryEmail;
					if ( !string.IsNullOrEmpty( primaryEmail ) )
						retValue.Add( primaryEmail );

					List<string> emailAliases = GetListOfStrings( "email_aliases" );
					emailAliases.Sort();
					retValue.AddRange( emailAliases );
					return retValue;
				}
			}

			/// <summary>
			/// Collects the email of every pending authentification entry and returns them sorted;
			/// confirmed aliases are not included.
			/// </summary>
			public List<string> UnconfirmedEmails
			{
				get
				{
					List<string> retValue = new List<string>();
					foreach ( IAuthentificationData auth in AuthenticationData )
					{
						retValue.Add( auth.Email );
					}

					retValue.Sort();
					return retValue;
				}
			}

			public string HomeDirectory
			{
				get { return GetAsString( "home_directory" ); }
				set { SetString( "home_directory", value ); }
			}
			/// <summary>
			/// Config.CustomHomeDir takes precedence over the stored directory: each "::username"
			/// in it is replaced by Name, so "\\srv\home\::username" with Name "mm" gives
			/// "\\srv\home\mm". Otherwise the stored home_directory is returned if non-empty, else
			/// null.
			/// </summary>
			public string HomeDirectorySpecial
			{
				get
				{
					if ( !string.IsNullOrEmpty( Config.CustomHomeDir ) )
					{
						return Config.CustomHomeDir.Replace( "::username", Name );
					}
					else if ( !string.IsNullOrEmpty( HomeDirectory ?? string.Empty ) )
					{
						return HomeDirectory;
					}

					return null;
				}
			}
			public OID DepartmentId
			{
				get { return GetAsOID( "department_id" ); }
			}
			public string DepartmentName
			{
				get { return GetAsString( "department_name" ); }
			}
			/// <summary>
			/// A missing or unparsable popup_type reads as None, and a stored non-None type also
			/// reads as None unless the installation is pro or the product name is "MOPS".
			/// </summary>
			public PopupType PopupType
			{
				get
				{
					PopupType popup = EnumUtil.Parse<PopupType>( GetAsString( "popup_type" ), PopupType.None );
					if ( popup != PopupType.None && !Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS" )
						return PopupType.None;
					return popup;
				}
				set
				{
					PopupType newPopup = value == PopupType.None && !Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS" ? PopupType.None : value;
					SetString( "popup_type", newPopup.ToString() );
				}
			}
			/// <summary>
			/// Reading has a side effect: when PopupType resolves to None, including through the
			/// licence clamp, the getter writes false to popup_mandatory before returning false.
			/// Otherwise an absent flag reads as true.
			/// </summary>
			public bool PopupMandatory
			{
				get
				{
					if ( PopupType == PopupType.None )
					{
						PopupMandatory = false;
						return false;
					}
					return GetAsBool( "popup_mandatory", true );
				}
				set { SetBool( "popup_mandatory", value ); }
			}
			public IWebPopupSettings WebPopupSettings
			{
				get
				{
					return new WebPopupSettingsBson( this );
				}
			}
			/// <summary>
			/// A missing or unparsable acc_type reads as Balance, and a stored QuotaAndBalance
			/// reads as Balance unless the installation is pro or Application.CSProduct is MOPS.
			/// </summary>
			public UserAccType AccountingType
			{
				get
				{
					bool isEnterpriseOrSepPro = Installation.ProVersion || Application.CSProduct == CSProduct.MOPS;
					UserAccType accType = EnumUtil.Parse<UserAccType>( GetAsString( "acc_type" ), UserAccType.Balance );
					if ( accType == UserAccType.QuotaAndBalance && !isEnterpriseOrSepPro )
						return UserAccType.Balance;
					return accType;
				}

				set
				{
					bool isEnterpriseOrSepPro = Installation.ProVersion || Application.CSProduct == CSProduct.MOPS;
					// QuotaAndBalance is stored as Balance unless the installation is pro or the MOPS
					// product; the getter applies the same rule to values already stored.
					UserAccType newType = value == UserAccType.QuotaAndBalance && !isEnterpriseOrSepPro ? UserAccType.Balance : value;
					SetString( "acc_type", newType.ToString() );
				}
			}
			/// <summary>
			/// Missing, unparsable or, without the pro version, any non-None stored value reads as
			/// None.
			/// </summary>
			public ReduceBalanceType ReducingBalanceType
			{
				get
				{
					ReduceBalanceType reduceBalance = EnumUtil.Parse<ReduceBalanceType>( GetAsString( "reducing_balance_type" ), ReduceBalanceType.None );
					if ( reduceBalance != ReduceBalanceType.None && !Installation.ProVersion )
						return ReduceBalanceType.None;
					return reduceBalance;
				}
				set
				{
					// Only None is mapped to None here; other values are stored as given, and
					// the getter reports None for them without the pro version.
					ReduceBalanceType newReduceType = value == ReduceBalanceType.None && !Installation.ProVersion ? ReduceBalanceType.None : value;
					SetString( "reducing_balance_type", newReduceType.ToString() );
				}
			}
			/// <summary>
			/// When users may not change their language, the global Config.Language is returned and
			/// writes are dropped silently; otherwise the stored "lang" string, or Languages.Auto
			/// when absent, is converted to Lang.
			/// </summary>
			public Lang Language
			{
				get
				{
					return Config.UserportalChangeUserLanguage
						? (Lang)GetAsString( "lang", Languages.Auto )
						: Config.Language;
				}
				set
				{
					if ( Config.UserportalChangeUserLanguage )
						SetString( "lang", value );
				}
			}
			public bool AssignJobsFromOthers
			{
				get { return GetAsBool( "assign_jobs_from_others", false ); }
				set { SetBool( "assign_jobs_from_others", value ); }
			}
			/// <summary>
			/// Stored inverted as not_allowed, so a document without that key counts as activated.
			/// </summary>
			public bool IsActivated
			{
				get { return !GetAsBool( "not_allowed", false ); }
				set { SetBool( "not_allowed", !value ); }
			}
			/// <summary>
			/// A document without ready_to_remove counts as ready.
			/// </summary>
			public bool ReadyToRemove
			{
				get { return GetAsBool( "ready_to_remove", true ); }
				set { SetBool( "ready_to_remove", value ); }
			}

			/// <summary>
			/// Balance, Quota, Login, Ewb, ProjectSettings and Teamprint each build their wrapper
			/// around this user on first access and keep it in a field, so later calls return the
			/// same object.
			/// </summary>
			public IBalance Balance
			{
				get { return balance ?? ( balance = new BalanceBson( this ) ); }
			}
			public IQuota Quota
			{
				get { return quota ?? ( quota = new QuotaBson( this ) ); }
			}
			public ILogin Login
			{
				get { return login ?? ( login = new LoginBson( this ) ); }
			}

			/// <summary>
			/// Builds a new list on each access by mapping every element of the "cards" array to a
			/// wrapper bound to this user.
			/// </summary>
			public List<ICardNumber> CardNumbers
			{
				get
				{
					return this.GetList<ICardNumber>( "cards",
													  i => new CardNumberBson( this, i ) );
				}
			}

			public List<IAuthentificationData> AuthenticationData
			{
				get
				{
					return this.GetList<IAuthentificationData>( "authentification",
																i => new AuthentificationDataBson( this, i ) );
				}
			}

			public List<IRole> Roles
			{
				get
				{
					return this.GetList<IRole>( "roles",
												i => new RoleBson( this, i ) );
				}
			}

			public string Pin
			{
				get { return GetAsString( "pin" ); }
				set { SetString( "pin", value ); }
			}

			public string PopupUnknownUserJobId
			{
				get { return GetAsString( "popup_unknown_user_job_id" ); }
				set { SetString( "popup_unknown_user_job_id", value ); }
			}

			public bool AllowMobilePinLogin
			{
				get { return GetAsBool( "allow_mobile_pin_login", false ); }
				set { SetBool( "allow_mobile_pin_login", value ); }
			}

			/// <summary>
			/// Setting the flag to true also clears any scheduled removal by resetting RemoveOn to
			/// DateTime.MinValue; setting it to false leaves RemoveOn as it is.
			/// </summary>
			public bool IsMultiUser
			{
				get { return GetAsBool( "is_multi_user", false ); }
				set
				{
					SetBool( "is_multi_user", value );
					if ( value && RemoveOn != DateTime.MinValue )
						RemoveOn = DateTime.MinValue;
				}
			}

			/// <summary>
			/// Elements that are not ObjectIds map to BOID.Null and are filtered out afterwards, so
			/// only valid ids remain; the list is kept in multiUserCopies after the first read.
			/// </summary>
			public List<OID> MultiUserCopies
			{
				get
				{
					return multiUserCopies ?? ( multiUserCopies = this.GetList<OID>( "multi_user_copies",
						x =>
						{
							if ( !x.IsObjectId )
								return BOID.Null;
							OID oid = new BOID( x.AsObjectId );
							return oid;
						} ).FindAll( y => !y.Equals( BOID.Null ) ) );
				}
			}

			public bool IsMultiUserCopy
			{
				get { return GetAsBool( "is_multi_user_copy", false ); }
				set { SetBool( "is_multi_user_copy", value ); }
			}

			public OID MultiUserTemplate
			{
				get { return GetAsOID( "multi_user_template", null ); }
				set { SetOID( "multi_user_template", value ); }
			}

			/// <summary>
			/// A null id is ignored, and the user's own id, compared by string form, throws
			/// ArgumentException. The array is created in bson if absent, an id already present is
			/// not added twice, and only a real addition passes the whole array to UpdateElement.
			/// </summary>
			public void AddMultiUserCopy( OID userCopyOid )
			{
				if ( userCopyOid == null )
					return;

				if ( userCopyOid.ToString() == Oid.ToString() )
					throw new ArgumentException( $"User '{Oid}' can't be copy of itself" );

				if ( !bson.Contains( "multi_user_copies" ) )
					bson[ "multi_user_copies" ] = new BsonArray();
				if ( !bson[ "multi_user_copies" ].AsBsonArray.Contains( userCopyOid.ToObjectId() ) )
				{
					bson[ "multi_user_copies" ].AsBsonArray.Add( userCopyOid.ToObjectId() );
					UpdateElement( "multi_user_copies", bson[ "multi_user_copies" ] );
				}
			}

			/// <summary>
			/// Null ids and ids not in the array are no-ops; otherwise the first matching entry is
			/// removed and the whole array is passed to UpdateElement.
			/// </summary>
			public void RemoveMultiUserCopy( OID userCopyOid )
			{
				if ( userCopyOid == null )
					return;
				if ( bson.Contains( "multi_user_copies" )
					 && bson[ "multi_user_copies" ].AsBsonArray.Contains( userCopyOid.ToObjectId() ) )
				{
					bson[ "multi_user_copies" ].AsBsonArray.Remove( userCopyOid.ToObjectId() );
					UpdateElement( "multi_user_copies", bson[ "multi_user_copies" ] );
				}
			}

			public IUserEwbSettings Ewb
			{
				get { return ewbSettings ?? ( ewbSettings = new EwbBson( this ) ); }
			}

			public bool ForceDuplex
			{
				get { return GetAsBool( "force_duplex", false ); }
				set { SetBool( "force_duplex", value ); }
			}

			public bool DefaultDuplex
			{
				get { return GetAsBool( "default_duplex", false ); }
				set { SetBool( "default_duplex", value ); }
			}

			public bool DefaultSimplex
			{
				get { return GetAsBool( "default_simplex", false ); }
				set { SetBool( "default_simplex", value ); }
			}

			public bool ForceMono
			{
				get { return GetAsBool( "force_mono", false ); }
				set { SetBool( "force_mono", value ); }
			}
			public bool DefaultMono
			{
				get { return GetAsBool( "default_mono", false ); }
				set { SetBool( "default_mono", value ); }
			}
			public bool ForceErasableBlue
			{
				get { return GetAsBool( "force_erasable_blue", false ); }
				set { SetBool( "force_erasable_blue", value ); }
			}
			public bool DoNotPrintIfLowPaper
			{
				get { return GetAsBool( "do_not_print_if_low_paper", false ); }
				set { SetBool( "do_not_print_if_low_paper", value ); }
			}

			public bool HasAdminRole
			{
				get { return GetAsBool( "has_admin_role", false ); }
				set { SetBool( "has_admin_role", value ); }
			}

			public IProjectSettings ProjectSettings
			{
				get { return projectSettings ?? ( projectSettings = new ProjectBson( this ) ); }
			}

			public ITeamprint Teamprint
			{
				get { return teamprint ?? ( teamprint = new TeamprintBson( this ) ); }
			}

			public DateTime Created
			{
				get { return GetAsDateTime( "created" ); }
			}

			public UserCreatorType CreatorType
			{
				get
				{
					return EnumUtil.Parse<UserCreatorType>( GetAsString( "creator_type" ),
															UserCreatorType.UNKNOWN );
				}
			}

			public DateTime RemoveOn
			{
				get { return GetAsDateTime( "remove_on" ); }
				set { SetDateTime( "remove_on", value ); }
			}

			public bool TeamprintPrivate
			{
				get { return GetAsBool( "teamprint_private", false ); }
				set { SetBool( "teamprint_private", value ); }
			}

			#endregion

			#region Methoden

			#region Save

			/// <summary>
			/// Null clears the department: the id key is removed, while department_name is kept as
			/// an empty sortable string. Otherwise the department's id and its current name are
			/// both copied into this user.
			/// </summary>
			public void SetDepartment( IDepartment department )
			{
				if ( department == null )
				{
					RemoveValue( "department_id" );
					SetSortableString( "department_name", string.Empty );
					return;
				}
				SetOID( "department_id", department.Oid );
				SetSortableString( "department_name", department.Name );
			}

			/// <summary>
			/// Rebuilds email_aliases_sort from scratch as a lowercased copy of every email alias,
			/// in the same order, and writes it with one UpdateElement call; callers run it after
			/// each change to email_aliases.
			/// </summary>
			public void UpdateEmailAliasSort()
			{
				BsonArray lower = new BsonArray();
				foreach ( BsonValue alias in bson[ "email_aliases" ].AsBsonArray )
				{
					lower.Add( alias.AsString.ToLower() );
				}
				UpdateElement( "email_aliases_sort", lower );
			}

			/// <summary>
			/// Null and empty entries are dropped and duplicates removed, so ["a@x", "", "a@x",
			/// "b@x"] becomes ["a@x", "b@x"], and an empty result returns true with no change. For
			/// an internal login without any address, the first one becomes the primary email, so
			/// here "a@x" is primary and "b@x" becomes an alias. Comparisons are case-sensitive.
			/// The result reports whether anything changed, except for that early return.
			/// </summary>
			public bool AddEmails( List<string> emails )
			{
				emails = emails.Where( x => !string.IsNullOrEmpty( x ) ).Distinct().ToList();
				if ( emails.Count < 1 )
					return true;

				bool changesMade = false;
				if ( Login.Type == LoginType.Internal && EmailAddresses.Count == 0 ) //set email if not existing
				{
					PrimaryEmail = emails[ 0 ];
					emails.RemoveAt( 0 );
					changesMade = true;
				}

				bool aliasesChanged = false;
				List<string> existingEmailAliases = GetListOfStrings( "email_aliases" );
				string primaryEmail = PrimaryEmail;
				foreach ( string email in emails )
				{
					if ( !existingEmailAliases.Contains( email ) && email != primaryEmail )
					{
						bson[ "email_aliases" ].AsBsonArray.Add( email );
						aliasesChanged = true;
					}
				}

				// The alias array is written once after the loop instead of once per address, and
				// then the lowercased sort copy is rebuilt.
				if ( aliasesChanged )
				{
					UpdateElement( "email_aliases", bson[ "email_aliases" ] );
					UpdateEmailAliasSort();
				}

				return changesMade || aliasesChanged;
			}

			/// <summary>
			/// Each address is taken from email_aliases if it is an alias; otherwise its pending
			/// authentification entry is removed, so one address hits at most one of the two.
			/// Aliases are written back and the sort copy rebuilt once after the loop. For an
			/// internal login whose primary email is among the addresses, the first remaining alias
			/// is promoted to primary, or email and email_sort are removed when no alias is left.
			/// </summary>
			public bool RemoveEmails( List<string> emails )
			{
				bool changesMade = false;
				emails = emails.Where( x => !string.IsNullOrEmpty( x ) ).Distinct().ToList();

				List<string> emailAliases = GetListOfStrings( "email_aliases" );
				List<string> authenticationEmails = new List<string>();
				foreach ( IAuthentificationData auth in AuthenticationData )
				{
					authenticationEmails.Add( auth.Email );
				}

				foreach ( string email in emails )
				{
					if ( emailAliases.Contains( email ) ) //remove email from aliases
					{
						// Removes repeated copies of the address until Remove finds none; because
						// Remove runs before the counter check, at most 101 copies go in one call.
						for ( int i = 100; bson[ "email_aliases" ].AsBsonArray.Remove( email ) && i > 0; i-- ) { }
						changesMade = true;
						continue;
					}
					else if ( authenticationEmails.Contains( email ) ) //remove email from unauthenticated aliases
					{
						RemoveEmailForAuthentification( email );
						changesMade = true;
						continue;
					}
				}
				if ( changesMade )
				{
					UpdateElement( "email_aliases", bson[ "email_aliases" ] );
					UpdateEmailAliasSort();
				}

				//set other email as main email
				if ( Login.Type == LoginType.Internal )
				{
					string mainEmail = PrimaryEmail;
					foreach ( string email in emails )
					{
						// Equals is case-sensitive, so "A@x" does not match a primary email of
						// "a@x".
						if ( email.Equals( mainEmail ) ) //was main email
						{
							if ( bson[ "email_aliases" ].AsBsonArray.Count > 0 )
							{
								// Promotion takes the first alias in stored order, not the sorted
								// order that EmailAddresses returns.
								PrimaryEmail = bson[ "email_aliases" ][ 0 ].AsString;
								bson[ "email_aliases" ].AsBsonArray.RemoveAt( 0 );
								UpdateElement( "email_aliases", bson[ "email_aliases" ] );
								UpdateEmailAliasSort();
							}
							else
							{
								// The sortable companion key is removed along with the email, so
								// the two stay in step.
								RemoveValue( "email" );
								RemoveValue( "email_sort" );
							}
							changesMade = true;
							break;
						}
					}
				}

				return changesMade;
			}

			/// <summary>
			/// Rebuilds aliases_sort as lowercased copies of all aliases in stored order;
			/// RemoveAliases uses it after a batch removal.
			/// </summary>
			public void UpdateAliasSort()
			{
				BsonArray lower = new BsonArray();
				foreach ( BsonValue alias in bson[ "aliases" ].AsBsonArray )
				{
					lower.Add( alias.AsString.ToLower() );
				}
				UpdateElement( "aliases_sort", lower );
			}

			/// <summary>
			/// The duplicate check is case-sensitive against Aliases. A new alias is appended to
			/// bson and passed to two PushElement calls, one for aliases and one for its lowercased
			/// form in aliases_sort, so neither array is rewritten whole.
			/// </summary>
			public bool AddAlias( string alias )
			{
				if ( !Aliases.Contains( alias ) )
				{
					bson[ "aliases" ].AsBsonArray.Add( alias );
					PushElement( "aliases", alias );
					PushElement( "aliases_sort", alias.ToLower() );
					return true;
				}
				return false;
			}

			/// <summary>
			/// Removes the in-memory copies, bounded as in RemoveEmails, and passes the alias and
			/// its lowercased form to PullElement for the two arrays.
			/// </summary>
			public bool RemoveAlias( string alias )
			{
				if ( Aliases.Contains( alias ) )
				{
					for ( int i = 100; bson[ "aliases" ].AsBsonArray.Remove( alias ) && i > 0; i-- ) { }

					PullElement( "aliases", alias );
					PullElement( "aliases_sort", alias.ToLower() );
					return true;
				}
				return false;
			}

			/// <summary>
			/// Batch variant: all in-memory removals come first, then a single UpdateElement of the
			/// whole aliases array and a full rebuild of aliases_sort; nothing is written when no
			/// alias matched.
			/// </summary>
			public void RemoveAliases( string[] aliases )
			{
				bool changesMade = false;
				foreach ( string alias in aliases )
				{
					if ( Aliases.Contains( alias ) )
					{
						for ( int i = 100; bson[ "aliases" ].AsBsonArray.Remove( alias ) && i > 0; i-- ) { }

						changesMade = true;
					}
				}
				if ( changesMade )
				{
					UpdateElement( "aliases", bson[ "aliases" ] );
					UpdateAliasSort();
				}
			}

			/// <summary>
			/// Passes empty arrays for aliases and aliases_sort to UpdateElement and resets the
			/// in-memory aliases array.
			/// </summary>
			public void RemoveAllAliases()
			{
				UpdateElement( "aliases", new BsonArray() );
				UpdateElement( "aliases_sort", new BsonArray() );
				bson[ "aliases" ] = new BsonArray();
			}

			/// <summary>
			/// Each card is stored as a sub-document {card: value}; a number already present with
			/// an exact match returns false and changes nothing.
			/// </summary>
			public bool AddCardNumber( string card )
			{
				if ( !CardNumbers.Exists( c => c.Card == card ) )
				{
					BsonDocument cardBson = new BsonDocument { { "card", card } };
					bson[ "cards" ].AsBsonArray.Add( cardBson );
					PushElement( "cards", cardBson );
					return true;
				}
				return false;
			}

			/// <summary>
			/// The removal builds a new {card: value} document; BsonDocument equality compares
			/// elements, so it matches a stored entry holding only that card field.
			/// </summary>
			public bool RemoveCardNumber( string card )
			{
				ICardNumber foundCard = CardNumbers.Find( c => c.Card == card );
				if ( foundCard != null )
				{
					BsonDocument cardBson = new BsonDocument { { "card", foundCard.Card } };
					bson[ "cards" ].AsBsonArray.Remove( cardBson );
					PullElement( "cards", cardBson );
					return true;
				}
				return false;
			}

			/// <summary>
			/// Passes an empty cards array to UpdateElement and resets the in-memory array to
			/// match.
			/// </summary>
			public void RemoveAllCard()
			{
				UpdateElement( "cards", new BsonArray() );
				bson[ "cards" ] = new BsonArray();
			}

			/// <summary>
			/// Only instant_print_devices is passed to UpdateElement as BSON null; the in-memory
			/// bson is left unchanged.
			/// </summary>
			public void RemoveAllInstantPrintQueueDevices()
			{
				UpdateElement( "instant_print_devices", BsonNull.Value );
			}

			/// <summary>
			/// Roles are stored as {role_name: role.ToString()}; adding a role already held is a
			/// silent no-op with no return value.
			/// </summary>
			public void AddAdminRole( AdminRole role )
			{
				if ( !Roles.Exists( r => r.RoleName == role ) )
				{
					BsonDocument roleBson = new BsonDocument { {"role_name", role.ToString()} };
					bson[ "roles" ].AsBsonArray.Add( roleBson );
					PushElement( "roles", roleBson );
				}
			}

			public bool RemoveAdminRole( AdminRole role )
			{
				IRole foundRole = Roles.Find( r => r.RoleName == role );
				if ( foundRole != null )
				{
					BsonDocument roleBson = new BsonDocument { {"role_name", foundRole.RoleName.ToString() } };
					bson[ "roles" ].AsBsonArray.Remove( roleBson );
					PullElement( "roles", roleBson );
					return true;
				}
				return false;
			}

			/// <summary>
			/// Passes an empty roles array to UpdateElement and resets the in-memory array to
			/// match.
			/// </summary>
			public void RemoveAllRoles()
			{
				UpdateElement( "roles", new BsonArray() );
				bson[ "roles" ] = new BsonArray();
			}

			/// <summary>
			/// The balance sub-document is re-added to bson if missing before the value is set. The
			/// warned flag is reset only when the new value is above WarnLimit: with WarnLimit 100,
			/// a value of 150 clears HasAlreadyWarned, while 100 leaves it.
			/// </summary>
			public void SetBalance( int value )
			{
				if ( !bson.Contains( "balance" ) )
					bson.Add( "balance", new BsonDocument() );

				Balance.Value = value;
				if ( Balance.Value > Balance.WarnLimit )
					Balance.HasAlreadyWarned = false;

			}

			/// <summary>
			/// Goes through SetBalance, so the warned-flag rule applies; a negative value
			/// subtracts, so 200 plus -50 sets 150.
			/// </summary>
			public void AddBalance( int value )
			{
				SetBalance( Balance.Value + value );
			}

			/// <summary>
			/// Subtracts directly without the warned-flag reset of SetBalance, then calls
			/// BalanceQuotaWarning.BalanceWarning with this user once the new value is set.
			/// </summary>
			public void ReduceBalance( int value )
			{
				Balance.Value -= value;
				BalanceQuotaWarning.BalanceWarning( this );
			}

			/// <summary>
			/// Returns false when the address is already the primary email or an alias, matched
			/// exactly. Otherwise an entry with email, guid and code_expire is appended to
			/// authentification, which is created in bson if absent, and the same entry is passed
			/// to PushElement.
			/// </summary>
			public bool AddEmailForAuthentification( string email, string guid, DateTime expireDate )
			{
				if ( !EmailAddresses.Exists( element => element == email ) )
				{
					BsonDocument emailBson = new BsonDocument();
					emailBson.Add( "email", email );
					emailBson.Add( "guid", guid );
					emailBson.Add( "code_expire", expireDate );

					if ( !bson.Contains( "authentification" ) )
						bson.Add( "authentification", new BsonArray() );
					bson[ "authentification" ].AsBsonArray.Add( emailBson );
					this.PushElement( "authentification", emailBson );

					return true;
				}
				return false;
			}

			/// <summary>
			/// Looks up the first pending entry with this exact address, then removes it from bson
			/// and passes a document holding only its email to PullElement.
			/// </summary>
			public bool RemoveEmailForAuthentification( string email )
			{
				IAuthentificationData foundEmail = AuthenticationData.Find( a => a.Email == email );
				if ( foundEmail != null )
				{
					BsonDocument emailBson = new BsonDocument { { "email", foundEmail.Email } };
					bson[ "authentification" ].AsBsonArray.Remove( emailBson );
					PullElement( "authentification", emailBson );
					return true;
				}
				return false;
			}
			#endregion

			#endregion
		}

		#endregion
	}
}
