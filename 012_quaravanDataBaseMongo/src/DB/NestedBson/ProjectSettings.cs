/*
 * Manages a user's project preferences held in a nested BSON sub-document: two arrays of project
 * ids (all projects and favourites), the last chosen project and subproject, and a group of
 * boolean flags. The array readers rebuild a fresh List of ids from the BSON array on every
 * access, and each mutator edits the in-memory array and then passes the whole array to
 * UpdateElement once, after its loop ends. Both arrays are created by the constructor if absent,
 * so the mutators can index them without a missing-key check.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.ToolBox;
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB.NestedBson {

	internal class ProjectSettings : DBBson.DBNestedBson, IProjectSettings {
		internal struct BaseKeys {
			internal const string PROJECTS = "projects";
			internal const string FAVORITE_PROJECTS = "favorite_projects";
			internal const string LAST_PROJECT = "last_project";
			internal const string LAST_SUBPROJECT = "last_subproject";
			internal const string USE = "use";
			internal const string REQUIRED = "required";
			internal const string SKIP_IF_NONE = "skip_if_none";
			internal const string MANUAL = "manual";
			internal const string MANUAL_SUBPROJECT = "manual_subproject";
			internal const string ADD_MANUAL = "add_manual";
		}

		internal ProjectSettings(DBBson parent, string bsonKey) : base(parent, bsonKey) {
			// Creates the empty arrays only in the local bson; no UpdateElement call is made here,
			// so nothing is handed on until a mutator runs.
			if (!bson.Contains(BaseKeys.PROJECTS)) {
				bson.Add(BaseKeys.PROJECTS, new BsonArray());
			}
			if (!bson.Contains(BaseKeys.FAVORITE_PROJECTS)) {
				bson.Add(BaseKeys.FAVORITE_PROJECTS, new BsonArray());
			}
		}

		public List<OID> ProjectIds {
			get {
				// An element that is not an ObjectId becomes BOID.Null instead of being skipped,
				// so the list has one entry per array element.
				return GetList<OID>(BaseKeys.PROJECTS, value => {
					if (!value.IsObjectId) {
						return BOID.Null;
					}
					OID _oid = new BOID(value.AsObjectId);
					return _oid;
				});
			}
		}

		public List<OID> FavoriteProjectIds {
			get {
				return GetList<OID>(BaseKeys.FAVORITE_PROJECTS, value => {
					if (!value.IsObjectId) {
						return BOID.Null;
					}
					OID _oid = new BOID(value.AsObjectId);
					return _oid;
				});
			}
		}

		public string LastProject {
			get {
				// When ProVersion is false the getter returns an empty string even if a value is
				// stored, while the setter still writes it.
				if (!Core.App.Installation.ProVersion) {
					return string.Empty;
				}
				return GetAsString(BaseKeys.LAST_PROJECT);
			}
			set {
				SetString(BaseKeys.LAST_PROJECT, value);
			}
		}


		public string LastSubproject {
			get {
				if (!Core.App.Installation.ProVersion) {
					return string.Empty;
				}
				return GetAsString(BaseKeys.LAST_SUBPROJECT);
			}
			set {
				SetString(BaseKeys.LAST_SUBPROJECT, value);
			}
		}

		public bool Use {
			get {
				// A missing flag reads as false; the other five flags below use the same default.
				return GetAsBool(BaseKeys.USE, false);
			}
			set {
				SetBool(BaseKeys.USE, value);
			}
		}

		public bool Required {
			get {
				return GetAsBool(BaseKeys.REQUIRED, false);
			}
			set {
				SetBool(BaseKeys.REQUIRED, value);
			}
		}


		public bool SkipIfNone {
			get {
				return GetAsBool(BaseKeys.SKIP_IF_NONE, false);
			}
			set {
				SetBool(BaseKeys.SKIP_IF_NONE, value);
			}
		}

		public bool Manual {
			get {
				return GetAsBool(BaseKeys.MANUAL, false);
			}
			set {
				SetBool(BaseKeys.MANUAL, value);
			}
		}

		public bool ManualSubproject {
			get {
				return GetAsBool(BaseKeys.MANUAL_SUBPROJECT, false);
			}
			set {
				SetBool(BaseKeys.MANUAL_SUBPROJECT, value);
			}
		}

		public bool AddManual {
			get {
				return GetAsBool(BaseKeys.ADD_MANUAL, false);
			}
			set {
				SetBool(BaseKeys.ADD_MANUAL, value);
			}
		}

		public void AddProjects(List<IProject> projects) {
			projects.ForEach(pr => {
				// ProjectIds is rebuilt from the array on each iteration, so a project repeated in
				// the input is added once; projects marked Global are never stored.
				if (!ProjectIds.Contains(pr.Oid) && !pr.Global) {
					bson[BaseKeys.PROJECTS].AsBsonArray.Add(pr.Oid.ToBoid());
				}
			});
			UpdateElement(BaseKeys.PROJECTS, bson[BaseKeys.PROJECTS].AsBsonArray);
		}

		public void RemoveProject(List<IProject> projects) {
			projects.ForEach(pr => {
				if (ProjectIds.Contains(pr.Oid)) {
					// BsonArray.Remove drops only the first match and returns true while one was
					// found, so the loop clears every copy of the id.
					while (bson[BaseKeys.PROJECTS].AsBsonArray.Remove(pr.Oid.ToObjectId())) { }
				}
			});

			UpdateElement(BaseKeys.PROJECTS, bson[BaseKeys.PROJECTS].AsBsonArray);
		}

		public void SetFavoriteProjects(List<IProject> projects) {
			// Iterates a snapshot list built before any removal, so deleting from the BSON array
			// inside the loop does not disturb the iteration; a favourite is kept only if the
			// project found by FindByOID is in the given list.
			FavoriteProjectIds.ForEach(pr => {
				if (!projects.Contains(new ProjectFactory().FindByOID(pr))) {
					bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray.Remove(pr.ToObjectId());
				}
			});
			// Second pass adds given projects not yet present, so after both passes the favourites
			// follow the supplied list, e.g. stored {A,B} with input {B,C} becomes {B,C}.
			projects.ForEach(pr => {
				if (!FavoriteProjectIds.Contains(pr.Oid)) {
					bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray.Add(pr.Oid.ToBoid());
				}
			});
			UpdateElement(BaseKeys.FAVORITE_PROJECTS, bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray);
		}

		public void AddFavoriteProjects(List<OID> projects) {
			projects.ForEach(pr => {
				if (!FavoriteProjectIds.Contains(pr)) {
					bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray.Add(pr.ToBoid());
				}
			});
			UpdateElement(BaseKeys.FAVORITE_PROJECTS, bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray);
		}

		public void RemoveFavoriteProjects(List<OID> projects) {
			projects.ForEach(pr => {
				if (FavoriteProjectIds.Contains(pr)) {
					// Unlike RemoveProject this removes only the first occurrence of each id.
					bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray.Remove(pr.ToObjectId());
				}
			});
			UpdateElement(BaseKeys.FAVORITE_PROJECTS, bson[BaseKeys.FAVORITE_PROJECTS].AsBsonArray);
		}
	}
}
