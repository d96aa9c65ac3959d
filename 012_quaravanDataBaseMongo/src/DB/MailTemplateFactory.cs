/*
 * Keeps one e-mail template per context in the "mail_template" MongoDB collection. Every lookup
 * and change first calls IsValidMailTemplateContext, which accepts a context only when it is among
 * the templates defined for the current product. AddOrUpdate inserts a new document when
 * FindByContext finds none, and otherwise hands the work to Update. Documents are wrapped in the
 * nested MailTemplate class, whose properties get and set the fields named in MailTemplate.Keys.
 */
namespace quaravan.DataBase.Mongo.DB {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MongoDB.Bson;
    using MongoDB.Driver;
    using MongoDB.Driver.Builders;
    using quaravan.Core.DB;
    using quaravan.Core.DB.MailTemplate;

    public sealed class MailTemplateFactory : IMailTemplateFactory {
        private static readonly string CollectionName = "mail_template";

        private IMailTemplate FindOne(IMongoQuery query) {
            BsonDocument bson = new MongoDbClient()
                .GetDatabase()
                .GetCollection(CollectionName)
                .FindOneAs<BsonDocument>(query);
            if (bson != null) {
                return new MailTemplate(bson);
            }
            return null;
        }

        public IMailTemplate FindByContext(MailTemplateHelper.EMailTemplateContext context) {
            // A context not valid for the product returns null without a query, the same result as
            // a valid context with no stored template.
            if (!IsValidMailTemplateContext(context)) {
                return null;
            }
            return this.FindOne(Query.EQ(MailTemplate.Keys.CONTEXT, context.ToString()));
        }

        public List<IMailTemplate> GetAll() {
            List<IMailTemplate> lst = new List<IMailTemplate>();
            // No context filter is applied, so documents whose context is not valid for the
            // current product are returned as well.
            foreach (BsonDocument bson in new MongoDbClient()
                                            .GetDatabase()
                                            .GetCollection(CollectionName)
                                            .FindAllAs<BsonDocument>()) {
                lst.Add(new MailTemplate(bson));
            }
            return lst;
        }

        public bool AddOrUpdate(IMailTemplate mailTemplate) {
            if (!IsValidMailTemplateContext(mailTemplate.Context)) {
                return false;
            }
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart()) {
                MongoCollection collection = database.GetCollection(CollectionName);
                // This lookup decides between inserting and updating, and so keeps the method from
                // inserting a second document for a context that already has one.
                if (FindByContext(mailTemplate.Context) == null) {
                    BsonDocument bson = new BsonDocument();
                    bson.Add(MailTemplate.Keys.CONTEXT, mailTemplate.Context.ToString());
                    bson.Add(MailTemplate.Keys.ENABLED, mailTemplate.IsEnabled);
                    // Subject and html_data are left out of the new document when null, instead of
                    // being stored as null values.
                    bson.Add(MailTemplate.Keys.SUBJECT, mailTemplate.Subject, mailTemplate.Subject != null);
                    bson.Add(MailTemplate.Keys.HTML_DATA, mailTemplate.HtmlData, mailTemplate.HtmlData != null);
                    collection.Insert(bson, WriteConcern.Acknowledged);
                    // Here true means a new document was inserted; the update path returns
                    // Update's result instead.
                    return true;
                }
                return this.Update(mailTemplate);
            }
        }

        /// <summary>
        /// Returns false for a disallowed context or a missing document. The template is looked up again and its
        /// fields are set through the DBBson setters; no write call on the collection appears here.
        /// </summary>
        public bool Update(IMailTemplate mailTemplate) {           
            if (!IsValidMailTemplateContext(mailTemplate.Context)) {
                return false;
            }            
            // Null when no document exists for the context, in which case nothing is updated.
            IMailTemplate template = FindByContext(mailTemplate.Context);
            if (template == null) {
                return false;
            }
            // The values are copied onto the freshly loaded wrapper, not onto the argument, so the
            // argument can be any IMailTemplate implementation.
            template.IsEnabled = mailTemplate.IsEnabled;
            template.Subject = mailTemplate.Subject;
            template.HtmlData = mailTemplate.HtmlData;
            return true;
        }

        public bool Remove(IMailTemplate mailTemplate) {
            if (!IsValidMailTemplateContext(mailTemplate.Context)) {
                return false;
            }            
            MongoDatabase database = new MongoDbClient().GetDatabase();
            using (database.RequestStart()) {
                MongoCollection collection = database.GetCollection(CollectionName);
                if (FindByContext(mailTemplate.Context) != null) {
                    // True only when the server reports at least one removed document. An invalid
                    // context or one with no stored template gives false.
                    return collection.Remove(Query.EQ(MailTemplate.Keys.CONTEXT, mailTemplate.Context.ToString()), WriteConcern.Acknowledged).DocumentsAffected != 0;
                }
            }
            return false;
        }

        public bool IsValidMailTemplateContext(MailTemplateHelper.EMailTemplateContext mailTemplateContext) {
            // Validity depends on ApplicationInfo.Product.Name, so the same context can be
            // accepted for one product and rejected for another.
            return MailTemplateHelper.GetAllMailTemplatesForProduct(ApplicationInfo.Product.Name).Keys.Contains(mailTemplateContext);
        }
        private sealed class MailTemplate : DBBson, IMailTemplate {
            internal struct Keys {
                internal const string CONTEXT = "context";
                internal const string ENABLED = "enabled";
                internal const string SUBJECT = "subject";
                internal const string HTML_DATA = "html_data";
            }

            internal MailTemplate(BsonDocument doc) : base(doc, CollectionName) {
            }

            public MailTemplateHelper.EMailTemplateContext Context {
                get {
                    MailTemplateHelper.EMailTemplateContext context;
                    // A stored context string that is not a name of the enum gives Unknown instead
                    // of throwing.
                    if (Enum.TryParse<MailTemplateHelper.EMailTemplateContext>(this.GetAsString(Keys.CONTEXT), out context)) {
                        return context;
                    }
                    return MailTemplateHelper.EMailTemplateContext.Unknown;
                }
                set {
                    // The context is stored as the enum name, which matches the strings
                    // FindByContext and Remove query for.
                    this.SetString(Keys.CONTEXT, value.ToString());
                }
            }

            public bool IsEnabled {
                get {
                    return this.GetAsBool(Keys.ENABLED); 
                }
                set {
                    this.SetBool(Keys.ENABLED, value);
                }
            }

            public string Subject {
                get {
                    return this.GetAsString(Keys.SUBJECT); 
                }
                set {
                    this.SetString(Keys.SUBJECT, value);
                }
            }            

            public string HtmlData {
                get {
                    return this.GetAsString(Keys.HTML_DATA); 
                }
                set {
                    this.SetString(Keys.HTML_DATA, value);
                }
            }
        }
    }
}
