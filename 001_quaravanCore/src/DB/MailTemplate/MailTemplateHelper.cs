/*
 * Maps each mail template context, a fixed list of enum members, to the data the rest of the
 * program needs for it: the product strings that offer it, a display name, a default message body
 * and the placeholders that body may use. GetDefaultTextFromContext formats a localized text with
 * the strings from GetSPlaceholderForContext, which converts the list from
 * GetEPlaceholderForContext, so the order of each placeholder list decides which {n} format item
 * each token fills. The listing methods walk every enum value and resolve its name, and the rule,
 * error and warning listings then keep entries by the prefix of the member name. Each per-context
 * switch has a case for every member, and the registration branches read the cloud-mode and
 * external-address settings at call time, so the text and placeholder methods agree only while
 * those settings stay the same between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.Core.DB.MailTemplate
{
	/// <summary>
	/// Abstract and holding only static members, so it is used through the type name. It keeps no
	/// fields: every result is rebuilt on each call from the switches below, the localized text
	/// lookup and the current configuration.
	/// </summary>
	public abstract class MailTemplateHelper
	{
		///*
		// * ####################################
		// * 
		// * README
		// * 
		// * Add new templates only until the last entry!
		// * Never change an exisitng one!
		// * Never reorder!
		// * 
		// * ####################################
		// */
		public enum EMailTemplateContext
		{
			/// <summary>
			/// Declared first, so its value is 0, which is also what default(EMailTemplateContext)
			/// gives. It has a case in every switch. Its name and default text are its own
			/// identifier, its placeholder list is empty, and it is listed for all three product
			/// strings, so it shows up in every product's map and in GetAllMailTemplates.
			/// </summary>
			Unknown,
			/// <summary>
			/// Handled like Unknown in the name, text and placeholder switches: the display name
			/// and the default body are the identifier itself, with no signature appended and no
			/// placeholders. Only the second of the three product strings lists it.
			/// </summary>
			template_general_scan_to_mail_success,
			/// <summary>
			/// Values follow declaration order, counting from Unknown at 0, so this member is 2.
			/// Inserting a member above any entry shifts every later value by one, and any integer
			/// already saved or compared for a member would then name a different one.
			/// </summary>
			template_sync_process_notification_pin,
			template_userportal_complete_registration,
			template_userportal_change_user_for_job,
			template_userportal_reset_password,
			/// <summary>
			/// Of the two failure members in this group, only the too-large case lists MailSize and
			/// MailMaxSize. Both lists start with Subject and include MailTo.
			/// </summary>
			template_aspose_mail_too_large,
            template_aspose_mail_invalid_token,
			/// <summary>
			/// Success members come in five forms: plain, _direct, _virtual, _ebx and _esf. The
			/// same five forms repeat below for the existing-user PIN group and the PIN group.
			/// Among these success members, only the plain, _ebx and _esf forms list QueueType, and
			/// the _ebx and _esf forms are offered for the first product string alone.
			/// </summary>
			template_aspose_mail_success,
            template_aspose_mail_success_direct,
            template_aspose_mail_success_virtual,
            template_aspose_mail_success_ebx,
            template_aspose_mail_success_esf,
			/// <summary>
			/// The existing-user PIN members and the plain PIN members have matching placeholder
			/// lists, form for form, and every one of those lists contains Pin. Their default texts
			/// differ only by the text key each case passes to GetText.
			/// </summary>
			template_aspose_mail_successandpin_existing_user,
            template_aspose_mail_successandpin_existing_user_direct,
            template_aspose_mail_successandpin_existing_user_virtual,
            template_aspose_mail_successandpin_existing_user_ebx,
            template_aspose_mail_successandpin_existing_user_esf,
            template_aspose_mail_successandpin,
            template_aspose_mail_successandpin_direct,
            template_aspose_mail_successandpin_virtual,
            template_aspose_mail_successandpin_ebx,
            template_aspose_mail_successandpin_esf,
			/// <summary>
			/// Rule members begin here. Each name starts with template_rule, which is the test
			/// GetRuleMailTemplates applies, so the two teamprint members at the end of the enum
			/// are picked up as rules too. The name prefix, not the position, decides the category.
			/// </summary>
			template_rule_delete_job_with_id,
			template_rule_move_to_virtual_queue,
            /// <summary>
            /// Of the three move members, this is the only one offered for the first product string
            /// alone. Its text key and placeholder list are the same as those of the other two move
            /// members.
            /// </summary>
            template_rule_move_to_ebxdirect_queue,
            template_rule_move_to_direct_queue,
			template_rule_change_user,
			template_rule_duplex,
			template_rule_bw,
			template_rule_convert_to_duplex_bw,
			/// <summary>
			/// Both _eb conversion members are offered only for the first product string, like the
			/// _ebx and _esf mail members.
			/// </summary>
			template_rule_convert_to_eb,
            template_rule_convert_to_duplex_eb,
            /// <summary>
            /// Error members begin here. All ten members whose names start with template_error form
            /// the result of GetErrorMailTemplates.
            /// </summary>
            template_error_no_connection,
			template_error_no_permissions,
			template_error_no_quota,
			template_error_no_balance,
			/// <summary>
			/// Among the error members, only this one and the two direct print members are listed
			/// for all three product strings.
			/// </summary>
			template_error_snmp,
			template_error_no_quota_balance,
			template_error_other,
			template_error_directprint_job_moved,
			template_error_directprint_job_deleted,
			template_error_quickprint,
			/// <summary>
			/// This is the only member with the "template_warning" prefix. A new member goes after
			/// the last entry and takes the next ordinal.
			/// </summary>
			template_warning_balance,
			/// <summary>
			/// This member has value 44 and the next one 45, one and two past
			/// template_warning_balance. A new member goes after
			/// template_rule_teamprint_private_false, not after the warning member, so that no
			/// existing value moves.
			/// </summary>
			template_rule_teamprint_private_true,
			template_rule_teamprint_private_false
		}

		/// <summary>
		/// Used only by GetAllMailTemplatesForProduct, which keeps a context when the returned
		/// array contains the product name under case-sensitive ordinal string equality. A new
		/// array is built on every call. Returning an empty array for a member would leave it out
		/// of every product's map without throwing.
		/// </summary>
		private static string[] GetProductsForContext(EMailTemplateContext context)
		{
			// Case order here does not follow the enum: the teamprint members sit among the rules.
			// Switch dispatch is by value, so the order of cases has no effect on the result.
			switch (context)
			{
				case EMailTemplateContext.Unknown:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_general_scan_to_mail_success:
					return new[] { "talleZo" };
				case EMailTemplateContext.template_sync_process_notification_pin:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_userportal_complete_registration:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_userportal_change_user_for_job:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_userportal_reset_password:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_too_large:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_invalid_token:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_success:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_success_direct:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_success_virtual:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_success_ebx:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_aspose_mail_success_esf:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_direct:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_virtual:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_ebx:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_esf:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_aspose_mail_successandpin:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_successandpin_direct:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_successandpin_virtual:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_aspose_mail_successandpin_ebx:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_aspose_mail_successandpin_esf:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_rule_delete_job_with_id:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_move_to_virtual_queue:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_move_to_ebxdirect_queue:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_rule_move_to_direct_queue:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_change_user:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_duplex:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_bw:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_convert_to_duplex_bw:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_convert_to_eb:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_rule_convert_to_duplex_eb:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_rule_teamprint_private_true:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_rule_teamprint_private_false:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_error_no_connection:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_error_no_permissions:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_error_no_quota:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_error_no_balance:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_error_snmp:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_error_no_quota_balance:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_error_other:
					return new[] { "bririTo", "talleZo" };
				case EMailTemplateContext.template_error_directprint_job_moved:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_error_directprint_job_deleted:
					return new[] { "bririTo", "talleZo", "MOPS" };
				case EMailTemplateContext.template_error_quickprint:
					return new[] { "bririTo" };
				case EMailTemplateContext.template_warning_balance:
					return new[] { "bririTo", "talleZo" };
				default:
					// Every declared member has a case above, so this throws only for a value
					// outside the declared members, such as a cast integer. A new member without a
					// case here would make GetAllMailTemplatesForProduct throw for every product
					// name, because that method checks every enum value.
					throw new ArgumentOutOfRangeException(nameof(context), context,
						"Context needs to be added. See 'GetDescriptionFromContext(..)");
			}
		}

		/// <summary>
		/// Gives the name shown for a context, which is the value stored in every map the listing
		/// methods build. Every case except the first two looks up a localized text key. The keys
		/// do not follow the member names mechanically: template_rule_delete_job_with_id uses
		/// rule.job_deleted, for example. A new member therefore needs its own key written out.
		/// </summary>
		public static string GetTemplateNameFromContext(EMailTemplateContext context)
		{
			switch (context)
			{
				case EMailTemplateContext.Unknown:
					// ToString on a declared enum value gives its identifier, so Unknown and the
					// scan-to-mail member show their raw identifiers instead of localized text.
					return EMailTemplateContext.Unknown.ToString();
				case EMailTemplateContext.template_general_scan_to_mail_success:
					return EMailTemplateContext.template_general_scan_to_mail_success.ToString();
				case EMailTemplateContext.template_sync_process_notification_pin:
					// Core.Misc.Text.GetText resolves the key at call time, so the name follows
					// whatever text that lookup returns when the listing is built.
					return Core.Misc.Text.GetText("mail.template.context.description.syncprocess.notification.pin");
				case EMailTemplateContext.template_userportal_complete_registration:
					return Core.Misc.Text.GetText("mail.template.context.description.userportal.complete_registration");
				case EMailTemplateContext.template_userportal_change_user_for_job:
					return Core.Misc.Text.GetText("mail.template.context.description.userportal.change_user_for_job");
				case EMailTemplateContext.template_userportal_reset_password:
					return Core.Misc.Text.GetText("mail.template.context.description.userportal.reset_password");
				case EMailTemplateContext.template_aspose_mail_too_large:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_too_large");
				case EMailTemplateContext.template_aspose_mail_invalid_token:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_invalid_token");
				case EMailTemplateContext.template_aspose_mail_success:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_success");
				case EMailTemplateContext.template_aspose_mail_success_direct:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_success_direct");
				case EMailTemplateContext.template_aspose_mail_success_virtual:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_success_virtual");
				case EMailTemplateContext.template_aspose_mail_success_ebx:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_success_ebx");
				case EMailTemplateContext.template_aspose_mail_success_esf:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_success_esf");
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_existing_user");
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_direct:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_existing_user_direct");
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_virtual:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_existing_user_virtual");
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_ebx:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_existing_user_ebx");
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_esf:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_existing_user_esf");
				case EMailTemplateContext.template_aspose_mail_successandpin:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin");
				case EMailTemplateContext.template_aspose_mail_successandpin_direct:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_direct");
				case EMailTemplateContext.template_aspose_mail_successandpin_virtual:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_virtual");
				case EMailTemplateContext.template_aspose_mail_successandpin_ebx:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_ebx");
				case EMailTemplateContext.template_aspose_mail_successandpin_esf:
					return Core.Misc.Text.GetText("mail.template.context.description.aspose.mail_successandpin_esf");
				case EMailTemplateContext.template_rule_delete_job_with_id:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_deleted");
				case EMailTemplateContext.template_rule_move_to_virtual_queue:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_moved_to_virtual_queue");
				case EMailTemplateContext.template_rule_move_to_ebxdirect_queue:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_moved_to_ebx_direct_queue");
				case EMailTemplateContext.template_rule_move_to_direct_queue:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_moved_to_direct_queue");
				case EMailTemplateContext.template_rule_change_user:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_user_changed");
				case EMailTemplateContext.template_rule_duplex:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_converted_to_duplex");
				case EMailTemplateContext.template_rule_bw:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_converted_to_bw");
				case EMailTemplateContext.template_rule_convert_to_duplex_bw:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_converted_to_duplex_bw");
				case EMailTemplateContext.template_rule_convert_to_eb:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_converted_to_eb");
				case EMailTemplateContext.template_rule_convert_to_duplex_eb:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_converted_to_duplex_eb");
				case EMailTemplateContext.template_rule_teamprint_private_true:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_teamprint_private_true");
				case EMailTemplateContext.template_rule_teamprint_private_false:
					return Core.Misc.Text.GetText("mail.template.context.description.rule.job_teamprint_private_false");
				case EMailTemplateContext.template_error_no_connection:
					return Core.Misc.Text.GetText("mail.template.context.description.error.no_connection");
				case EMailTemplateContext.template_error_no_permissions:
					return Core.Misc.Text.GetText("mail.template.context.description.error.no_permissions");
				case EMailTemplateContext.template_error_no_quota:
					return Core.Misc.Text.GetText("mail.template.context.description.error.no_quota");
				case EMailTemplateContext.template_error_no_balance:
					return Core.Misc.Text.GetText("mail.template.context.description.error.no_balance");
				case EMailTemplateContext.template_error_snmp:
					return Core.Misc.Text.GetText("mail.template.context.description.error.snmp_error");
				case EMailTemplateContext.template_error_no_quota_balance:
					return Core.Misc.Text.GetText("mail.template.context.description.error.no_quota_and_balance");
				case EMailTemplateContext.template_error_other:
					return Core.Misc.Text.GetText("mail.template.context.description.error.other");
				case EMailTemplateContext.template_error_directprint_job_moved:
					return Core.Misc.Text.GetText("mail.template.context.description.error.direct_print_move");
				case EMailTemplateContext.template_error_directprint_job_deleted:
					return Core.Misc.Text.GetText("mail.template.context.description.error.direct_print_delete");
				case EMailTemplateContext.template_error_quickprint:
					return Core.Misc.Text.GetText("mail.template.context.description.error.quick_print");
				case EMailTemplateContext.template_warning_balance:
					return Core.Misc.Text.GetText("mail.template.context.description.warning.low_balance");

				// Reached only by an undeclared value, as in the product switch.
				// GetAllMailTemplates and the three filtered listings call this method for every
				// member, so a new member with no case here makes all of them throw.
				default:
					throw new ArgumentOutOfRangeException(nameof(context), context,
						"Context needs to be added. See 'GetDescriptionFromContext(..)");
			}
		}

		/// <summary>
		/// Builds the built-in body for a context. Most cases look up a localized text and run
		/// String.Format on it with the placeholder token strings for the same context, then append
		/// the footer from the configuration. The tokens therefore end up in the body where the
		/// format items were.
		/// </summary>
		public static string GetDefaultTextFromContext(EMailTemplateContext context)
		{
			// Computed before the switch, so the footer setting is read on every call, even for
			// the two cases that return their identifier and ignore it. With a footer of
			// "Regards", the suffix is "<br/><br/>Regards": two HTML line breaks and then the
			// footer.
			var defaultSignature = "<br/><br/>" + quaravan.Core.App.Config.EmailFooter;

			switch (context)
			{
				case EMailTemplateContext.Unknown:
					return EMailTemplateContext.Unknown.ToString();
				case EMailTemplateContext.template_general_scan_to_mail_success:
					return EMailTemplateContext.template_general_scan_to_mail_success.ToString();
				case EMailTemplateContext.template_sync_process_notification_pin:
					// The string[] from GetSPlaceholderForContext is passed as the whole params
					// object[] argument list, not as one argument, because a string[] converts to
					// object[]. For this context {0} becomes the Pin token, {1} UsernameDefault,
					// {2} Aliases, {3} FullnameDefault and {4} MailTo. A {5} in the text would
					// make String.Format throw FormatException.
					return String.Format(Core.Misc.Text.GetText("notification.email_pin"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_userportal_complete_registration:
					// CloudMode is read again by GetEPlaceholderForContext, through
					// GetSPlaceholderForContext, so the text key chosen here and the token list
					// passed in come from the same branch only if the setting does not change
					// between the two reads.
					if (quaravan.Core.App.Config.CloudMode)
						return String.Format(Core.Misc.Text.GetText("userportal.login.email.message_internal"), GetSPlaceholderForContext(context)) + defaultSignature;
					else
					{
						// Only an exact empty string selects the internal text. A null setting is
						// not equal to "", so it takes the external branch, the same as in
						// GetEPlaceholderForContext.
						if (quaravan.Core.App.Config.IpAddressExternal == "")
							return String.Format(Core.Misc.Text.GetText("userportal.login.email.message_internal"), GetSPlaceholderForContext(context)) + defaultSignature;
						else
							return String.Format(Core.Misc.Text.GetText("userportal.login.email.message_external"), GetSPlaceholderForContext(context)) + defaultSignature;
					}
				case EMailTemplateContext.template_userportal_change_user_for_job:
					return String.Format(Core.Misc.Text.GetText("notification.userportal.changed_user_for_job"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_userportal_reset_password:
					return String.Format(Core.Misc.Text.GetText("notification.userportal.reset_passwort"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_too_large:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.too_large"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_invalid_token:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.invalid_token"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_success:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.success"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_success_direct:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.success.direct"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_success_virtual:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.success.virtual"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_success_ebx:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.success.ebx"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_success_esf:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.success.esf"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.existing_user"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_direct:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.existing_user.direct"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_virtual:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.existing_user.virtual"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_ebx:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.existing_user.ebx"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_esf:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.existing_user.esf"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_direct:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.direct"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_virtual:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.virtual"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_ebx:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.ebx"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_aspose_mail_successandpin_esf:
					return String.Format(Core.Misc.Text.GetText("notification.aspose.mail.successandpin.esf"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_delete_job_with_id:
					return String.Format(Core.Misc.Text.GetText("notification.rule.delete"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_move_to_virtual_queue:
					// All three move members use the same text key and have identical placeholder
					// lists, so their default bodies come out identical. Only their display names
					// tell them apart.
					return String.Format(Core.Misc.Text.GetText("notification.rule.move"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_move_to_ebxdirect_queue:
					return String.Format(Core.Misc.Text.GetText("notification.rule.move"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_move_to_direct_queue:
					return String.Format(Core.Misc.Text.GetText("notification.rule.move"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_change_user:
					return String.Format(Core.Misc.Text.GetText("notification.rule.change_user"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_duplex:
					return String.Format(Core.Misc.Text.GetText("notification.rule.convert.duplex"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_bw:
					return String.Format(Core.Misc.Text.GetText("notification.rule.convert.bw"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_convert_to_duplex_bw:
					return String.Format(Core.Misc.Text.GetText("notification.rule.convert.duplex_bw"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_convert_to_eb:
					return String.Format(Core.Misc.Text.GetText("notification.rule.convert.eb"), GetSPlaceholderForContext(context));
				case EMailTemplateContext.template_rule_convert_to_duplex_eb:
					return String.Format(Core.Misc.Text.GetText("notification.rule.convert.duplex_eb"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_teamprint_private_true:
					return String.Format(Core.Misc.Text.GetText("notification.rule.teamprint_private.true"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_rule_teamprint_private_false:
					return String.Format(Core.Misc.Text.GetText("notification.rule.teamprint_private.false"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_error_no_connection:
					return String.Format(Core.Misc.Text.GetText("notification.reason.no_connection"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_error_no_permissions:
					// No String.Format here, so any braces in the localized text stay as they are
					// and no placeholder tokens are inserted. GetEPlaceholderForContext still
					// lists placeholders for this context. The same holds for the no-quota, SNMP,
					// other and quick print cases below.
					return Core.Misc.Text.GetText("notification.reason.no_permissions") + defaultSignature;
				case EMailTemplateContext.template_error_no_quota:
					return Core.Misc.Text.GetText("notification.reason.no_quota") + defaultSignature;
				case EMailTemplateContext.template_error_no_balance:
					// The two texts are joined with a double line break before formatting, so
					// format items in either part index the same token array. With this context's
					// list, {0} is Cost, {1} UsernameDefault, {2} and {3} are both Balance, and
					// {4} is Limit.
					return String.Format(Core.Misc.Text.GetText("notification.reason.no_balance")
						+ "<br/><br/>" + Core.Misc.Text.GetText("balance_checker.no_balance_detail"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_error_snmp:
					return Core.Misc.Text.GetText("notification.reason.snmp_error") + defaultSignature;
				case EMailTemplateContext.template_error_no_quota_balance:
					// As with no_balance, both texts share one token array of 18 entries. {0} and
					// {4} both give UsernameDefault, {1} CurrentQuota, {2} RequiredQuota, {3}
					// Cost, and {5} and {6} both give Balance.
					return String.Format(Core.Misc.Text.GetText("notification.reason.no_quota_balance")
						+ "<br/><br/>" + Core.Misc.Text.GetText("quota_checker.no_quota_and_balance"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_error_other:
					return Core.Misc.Text.GetText("notification.reason.error_other") + defaultSignature;
				case EMailTemplateContext.template_error_directprint_job_moved:
					return String.Format(Core.Misc.Text.GetText("notification.print_job.moved"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_error_directprint_job_deleted:
					return String.Format(Core.Misc.Text.GetText("notification.print_job.deleted"), GetSPlaceholderForContext(context)) + defaultSignature;
				case EMailTemplateContext.template_error_quickprint:
					// The text key here is "event.quickprint" instead of a notification key, and
					// the text is used unformatted.
					return Core.Misc.Text.GetText("event.quickprint") + defaultSignature;
				case EMailTemplateContext.template_warning_balance:
					// Format items map as {0} UsernameDefault, {1} Balance and {2} Warnlimit.
					// Warnlimit is listed for this context only.
					return String.Format(Core.Misc.Text.GetText("notification.low_balance.warning"), GetSPlaceholderForContext(context)) + defaultSignature;
				default:
					// Reached only for an undeclared value. Every declared member returns in one
					// of the cases above.
					throw new ArgumentOutOfRangeException(nameof(context), context,
						"Context needs to be added. See 'GetDescriptionFromContext(..)");
			}
		}

		/// <summary>
		/// Each array's order is the index order String.Format uses in GetDefaultTextFromContext.
		/// Moving an entry therefore changes which token a {n} in a stored or localized text
		/// receives. Duplicates are returned as listed, and a new array is built on each call, so a
		/// caller may change the result without affecting later calls.
		/// </summary>
		public static Misc.PlaceholderReplacer.EPlaceholder[] GetEPlaceholderForContext(EMailTemplateContext context)
		{
			switch (context)
			{
				// An empty array for Unknown and the scan-to-mail member means
				// GetSPlaceholderForContext returns no tokens for them.
				// GetAllEPlaceholdersForContext still adds the general placeholders.
				case EMailTemplateContext.Unknown:
					return new Misc.PlaceholderReplacer.EPlaceholder[] { };
				case EMailTemplateContext.template_general_scan_to_mail_success:
					return new Misc.PlaceholderReplacer.EPlaceholder[] { };
				case EMailTemplateContext.template_sync_process_notification_pin:
					// Index order for the PIN notification: {0} Pin, {1} UsernameDefault, {2}
					// Aliases, {3} FullnameDefault, {4} MailTo.
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Pin,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo
						};
				case EMailTemplateContext.template_userportal_complete_registration:
					// The three branches mirror GetDefaultTextFromContext. In cloud mode there are
					// 6 entries with ExternalLink at index 1, with no external address there are 6
					// with InternalLink at index 1, and otherwise there are 8 entries with
					// InternalLink at 1, ExternalLink at 2 and Aliases at 4. A text written for
					// one branch can thus receive a different token at {1} under another.
					if (quaravan.Core.App.Config.CloudMode)
						return new[]
							{
								Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
								Misc.PlaceholderReplacer.EPlaceholder.ExternalLink,
								Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
								Misc.PlaceholderReplacer.EPlaceholder.Department,
								Misc.PlaceholderReplacer.EPlaceholder.MailTo,
								Misc.PlaceholderReplacer.EPlaceholder.Balance
							};
					else
					{
						// The same exact comparison with "" as in GetDefaultTextFromContext; a
						// null value falls through to the 8-entry list.
						if (quaravan.Core.App.Config.IpAddressExternal == "")
							return new[]
								{
									Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
									Misc.PlaceholderReplacer.EPlaceholder.InternalLink,
									Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
									Misc.PlaceholderReplacer.EPlaceholder.Department,
									Misc.PlaceholderReplacer.EPlaceholder.MailTo,
									Misc.PlaceholderReplacer.EPlaceholder.Balance
								};
						else
							return new[]
								{
									Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
									Misc.PlaceholderReplacer.EPlaceholder.InternalLink,
									Misc.PlaceholderReplacer.EPlaceholder.ExternalLink,
									Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
									Misc.PlaceholderReplacer.EPlaceholder.Aliases,
									Misc.PlaceholderReplacer.EPlaceholder.Department,
									Misc.PlaceholderReplacer.EPlaceholder.MailTo,
									Misc.PlaceholderReplacer.EPlaceholder.Balance
								};
					}
				case EMailTemplateContext.template_userportal_change_user_for_job:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameOld,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault
						};
				case EMailTemplateContext.template_userportal_reset_password:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.PasswordResetUrl,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Balance
						};
				// Index order: {0} Subject, {1} MailSize, {2} MailMaxSize, {3} MailTo.
				case EMailTemplateContext.template_aspose_mail_too_large:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailSize,
							Misc.PlaceholderReplacer.EPlaceholder.MailMaxSize,
                            Misc.PlaceholderReplacer.EPlaceholder.MailTo
						};
				case EMailTemplateContext.template_aspose_mail_invalid_token:
					return new[]
						{
                            Misc.PlaceholderReplacer.EPlaceholder.Subject,
                            Misc.PlaceholderReplacer.EPlaceholder.MailTo
						};
				case EMailTemplateContext.template_aspose_mail_success:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault
						};
				case EMailTemplateContext.template_aspose_mail_success_direct:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault
						};
				case EMailTemplateContext.template_aspose_mail_success_virtual:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault
						};
				case EMailTemplateContext.template_aspose_mail_success_ebx:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType
						};
				case EMailTemplateContext.template_aspose_mail_success_esf:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_direct:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_virtual:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_ebx:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType
						};
				// QueuenameDefault appears at index 3 and again at index 5, so {3} and {5} both
				// receive the queue name token. GetAllEPlaceholdersForContext keeps only the
				// first, while GetSPlaceholderForContext keeps both.
				case EMailTemplateContext.template_aspose_mail_successandpin_existing_user_esf:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType
						};
				case EMailTemplateContext.template_aspose_mail_successandpin:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_direct:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_virtual:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_ebx:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType
						};
				case EMailTemplateContext.template_aspose_mail_successandpin_esf:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Subject,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Pin,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueueType
						};
				case EMailTemplateContext.template_rule_delete_job_with_id:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_rule_move_to_virtual_queue:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameNew,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_rule_move_to_ebxdirect_queue:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameNew,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_rule_move_to_direct_queue:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameNew,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_rule_change_user:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameOld,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameNew,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				// Three stacked labels share one list, so a change here applies to the two
				// teamprint members and to template_rule_duplex together.
				case EMailTemplateContext.template_rule_teamprint_private_true:
				case EMailTemplateContext.template_rule_teamprint_private_false:
				case EMailTemplateContext.template_rule_duplex:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				// Same entries in the same order as the shared duplex list above, kept in its own
				// case, so the two can be changed independently.
				case EMailTemplateContext.template_rule_bw:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				// Department comes before MailTo here, while the duplex and bw lists have MailTo
				// first. In this list {4} is Department and {5} is MailTo; in those two lists it
				// is the other way round. A text copied between these contexts therefore swaps the
				// two values.
				case EMailTemplateContext.template_rule_convert_to_duplex_bw:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_rule_convert_to_eb:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_rule_convert_to_duplex_eb:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.RuleName,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_error_no_connection:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_error_no_permissions:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_error_no_quota:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				// Balance appears twice, at indices 2 and 3, which gives the joined text two
				// format items for the same token. The list has 15 entries, 14 of them distinct.
				case EMailTemplateContext.template_error_no_balance:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.Cost,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.Limit,
							Misc.PlaceholderReplacer.EPlaceholder.Reserved,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				// 18 entries with UsernameDefault twice and Balance twice. After deduplication in
				// GetAllEPlaceholdersForContext, 16 distinct context placeholders remain.
				case EMailTemplateContext.template_error_no_quota_balance:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.CurrentQuota,
							Misc.PlaceholderReplacer.EPlaceholder.RequiredQuota,
							Misc.PlaceholderReplacer.EPlaceholder.Cost,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.Limit,
							Misc.PlaceholderReplacer.EPlaceholder.Reserved,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_error_snmp:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
				case EMailTemplateContext.template_error_other:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.JobnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.DateSubmitted,
							Misc.PlaceholderReplacer.EPlaceholder.TimeSubmitted
						};
                // The moved case lists QueuenameNew, while the deleted case below lists
                // QueuenameDefault. Neither lists the submission date or time that the rule and
                // most error lists carry.
                case EMailTemplateContext.template_error_directprint_job_moved:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameNew,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.DevicenameDefault
						};
                case EMailTemplateContext.template_error_directprint_job_deleted:
                    return new[]
						{
                            Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault
						};
                case EMailTemplateContext.template_error_quickprint:
                    return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department,
							Misc.PlaceholderReplacer.EPlaceholder.QueuenameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.FilenameDefault
						};
				// The only list with Warnlimit. It has no file, job or device entries.
				case EMailTemplateContext.template_warning_balance:
					return new[]
						{
							Misc.PlaceholderReplacer.EPlaceholder.UsernameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.Balance,
							Misc.PlaceholderReplacer.EPlaceholder.Warnlimit,
							Misc.PlaceholderReplacer.EPlaceholder.Aliases,
							Misc.PlaceholderReplacer.EPlaceholder.FullnameDefault,
							Misc.PlaceholderReplacer.EPlaceholder.MailTo,
							Misc.PlaceholderReplacer.EPlaceholder.Department
						};
				// Reached only for an undeclared value, as in the other switches.
				default:
					throw new ArgumentOutOfRangeException(nameof(context), context,
						"Context needs to be added. See 'GetDescriptionFromContext(..)");
			}
		}

		/// <summary>
		/// Returns every placeholder a context can offer: the context's own entries without
		/// repeats, then the general ones. The order differs from GetEPlaceholderForContext when
		/// that list has duplicates, so this result should not be used to map format indices.
		/// </summary>
		public static Misc.PlaceholderReplacer.EPlaceholder[] GetAllEPlaceholdersForContext(EMailTemplateContext context)
		{
			// A list is used rather than a set so that first-seen order is kept.
			var allEPlaceholders = new List<Misc.PlaceholderReplacer.EPlaceholder>();
			// ToList copies the fresh array returned by GetEPlaceholderForContext, and ForEach
			// walks it in order.
			GetEPlaceholderForContext(context).ToList().ForEach(placeholder =>
				{
					// A linear Contains check keeps the first occurrence of each value. For
					// template_error_no_balance, 15 entries become 14 with Balance once, at its
					// first position.
					if (!allEPlaceholders.Contains(placeholder))
						allEPlaceholders.Add(placeholder);
				});

			// General placeholders are added after the context ones without the Contains check, so
			// one that also appears in the context list would be present twice.
			allEPlaceholders.AddRange(Misc.PlaceholderReplacer.GetAllGeneralEPlaceholders().ToList());

			return allEPlaceholders.ToArray();
		}

		/// <summary>
		/// Converts the context's placeholder values to their token strings one by one. These
		/// strings become the String.Format arguments in GetDefaultTextFromContext.
		/// </summary>
		public static string[] GetSPlaceholderForContext(EMailTemplateContext context)
		{
			// Calls the switch once, so the branch for the registration context depends on the
			// configuration at this moment.
			var ePlaceholders = GetEPlaceholderForContext(context);
			var sPlaceholders = new List<string>();

			// Each element is mapped in place with no deduplication, so index n of the result is
			// the token for index n of the enum array. For the _esf PIN lists, index 3 and index 5
			// both hold the queue name token.
			ePlaceholders.ToList().ForEach(placeholder => sPlaceholders.Add(Misc.PlaceholderReplacer.GetPlaceholderStringFromPlaceholder(placeholder)));

			// An empty placeholder list gives an empty array, which String.Format accepts as long
			// as the text has no format items.
			return sPlaceholders.ToArray();
		}

		/// <summary>
		/// Get all mail templates for a given product name
		/// </summary>
		public static ToolBox.Misc.Map<EMailTemplateContext, string> GetAllMailTemplatesForProduct(string productName)
		{
			// Each call returns a new map, so callers can change it freely.
			var result = new ToolBox.Misc.Map<EMailTemplateContext, string>();

			// Enum.GetValues returns the members in ascending value order, which here is
			// declaration order. Every member is visited, so a member missing from either switch
			// makes the whole call throw.
			foreach (EMailTemplateContext context in Enum.GetValues(typeof(EMailTemplateContext)))
			{
				// Contains on the string array compares ordinally and is case sensitive, so a name
				// in different casing matches nothing. A null or unknown name also matches no
				// entry, and the result is then an empty map.
				if (GetProductsForContext(context).Contains(productName))
				{
					// Enum values are distinct, so each key is added once. The value is the
					// display name from GetTemplateNameFromContext, resolved only for the contexts
					// that pass the product test.
					result.Add(context, GetTemplateNameFromContext(context));
				}
			}

			// Unknown is listed for all three product strings, so any of them gets at least that
			// entry.
			return result;
		}

		/// <summary>
		/// Get all mail templates
		/// </summary>
		public static ToolBox.Misc.Map<EMailTemplateContext, string> GetAllMailTemplates()
		{
			// A new map on every call, holding all 46 members including Unknown.
			var result = new ToolBox.Misc.Map<EMailTemplateContext, string>();

			// Ascending value order, as in GetAllMailTemplatesForProduct. There is no product
			// filter here.
			foreach (EMailTemplateContext context in Enum.GetValues(typeof(EMailTemplateContext)))
			{
				// Resolves the display name for every member, so one call runs one localized
				// lookup for each of the 44 members other than Unknown and the scan-to-mail
				// member.
				result.Add(context, GetTemplateNameFromContext(context));
			}

			return result;
		}

		/// <summary>
		/// Get rule mail templates
		/// </summary>
		public static ToolBox.Misc.Map<EMailTemplateContext, string> GetRuleMailTemplates()
		{
			// Builds the full map first and then copies matching entries, so display names are
			// resolved for all members, even though only the 12 rule members are kept.
			var result = new ToolBox.Misc.Map<EMailTemplateContext, string>();

			// Entries keep the key and the display name already resolved by GetAllMailTemplates.
			// Nothing is looked up again.
			foreach (var item in GetAllMailTemplates())
			{
				// The test runs on the identifier from ToString, so a member counts as a rule only
				// by its name. StartsWith(string) compares with the current culture, and for these
				// plain lowercase identifiers it acts as a case-sensitive prefix match.
				if (item.Key.ToString().StartsWith("template_rule"))
					result.Add(item.Key, item.Value);
			}

			return result;
		}

		/// <summary>
		/// Get error mail templates
		/// </summary>
		public static ToolBox.Misc.Map<EMailTemplateContext, string> GetErrorMailTemplates()
		{
			// Same pattern as GetRuleMailTemplates: resolve every name, then keep the ten members
			// whose identifiers start with template_error.
			var result = new ToolBox.Misc.Map<EMailTemplateContext, string>();

			foreach (var item in GetAllMailTemplates())
			{
				// Case-sensitive prefix test on the identifier. A member added with this prefix
				// anywhere in the enum is included without further changes.
				if (item.Key.ToString().StartsWith("template_error"))
					result.Add(item.Key, item.Value);
			}

			return result;
		}

		/// <summary>
		/// Same pattern again, selecting by the template_warning prefix. Like the other listings,
		/// it resolves every display name before filtering.
		/// </summary>
		public static ToolBox.Misc.Map<EMailTemplateContext, string> GetWarningMailTemplates()
		{
			var result = new ToolBox.Misc.Map<EMailTemplateContext, string>();

			foreach (var item in GetAllMailTemplates())
			{
				// With the current enum this keeps a single entry, so the result holds exactly one
				// key.
				if (item.Key.ToString().StartsWith("template_warning"))
					result.Add(item.Key, item.Value);
			}

			// A map that lists no member when no identifier carries the prefix. The call still
			// throws if any member is missing from GetTemplateNameFromContext.
			return result;
		}
	}
}
