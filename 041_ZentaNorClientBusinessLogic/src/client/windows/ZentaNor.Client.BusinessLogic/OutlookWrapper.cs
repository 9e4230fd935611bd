/*
 * Wraps Outlook COM interop: it starts the application, creates a mail item with a chosen sending
 * account, and returns an inspector's Word editor. CreateMailItem and its account lookup put the
 * COM objects they obtain into the caller's objectsToDispose list, so the caller must release them
 * after use.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Web;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Decorators;
using ZentaNor.IoC;

namespace ZentaNor.Client.BusinessLogic
{
   public class OutlookWrapper : IOutlookWrapper
   {
      public Application StartOutlookApplication()
      {
         // Creates a COM instance from a fixed class id and casts it directly, so an object that
         // is not an Outlook Application throws rather than returning null.
         return (Application) Activator.CreateInstance( Type.GetTypeFromCLSID( new Guid( "0006F03A-0000-0000-C000-000000000046" ) ) );
      }

      public MailItem CreateMailItem(
         Application outlookApplication, List<object> objectsToDispose )
      {
         var mail = outlookApplication.CreateItem( OlItemType.olMailItem ) as MailItem;
         var account = GetOutlookAccountToUseAsSender( outlookApplication, objectsToDispose );
         // A null account leaves SendUsingAccount unset, so Outlook's default sender is used.
         if( account != null )
         {
            objectsToDispose.Add( account );
            mail.SendUsingAccount = account;
         }

         return mail;
      }

      private Account GetOutlookAccountToUseAsSender(
         Application outlookApplication,
         List<object> objectsToDispose )
      {
         try
         {
            var nameSpace = outlookApplication.GetNamespace( "MAPI" );
            objectsToDispose.Add( nameSpace );

            var accounts = nameSpace.Accounts;
            objectsToDispose.Add( accounts );

            // With exactly one account, null is returned so that account is used as the default
            // sender without choosing it explicitly.
            if( accounts.Count == 1 )
            {
               return null;
            }

            var currentUser = nameSpace.CurrentUser;
            objectsToDispose.Add( currentUser );

            // The first account whose CurrentUser EntryID equals the session's CurrentUser EntryID
            // is returned. If none matches, the loop falls through to null.
            foreach( var objectAccount in accounts )
            {
               objectsToDispose.Add( objectAccount );

               var account = objectAccount as Account;

               var accountUser = account.CurrentUser;
               objectsToDispose.Add( accountUser );

               if( string.Equals( accountUser.EntryID, currentUser.EntryID ) )
               {
                  return account;
               }

               objectsToDispose.Add( accountUser );
            }
         }
         catch
         {
            // Any COM failure during the lookup is swallowed, and the mail keeps the default
            // sender.
            return null;
         }

         return null;
      }

      public object GetEditorForMail( Inspector inspector )
      {
         // Only a Word editor is returned. Any other editor type yields null, so callers must
         // handle null.
         if( inspector.EditorType != OlEditorType.olEditorWord )
         {
            return null;
         }

         return inspector.WordEditor;
      }
   }
}
