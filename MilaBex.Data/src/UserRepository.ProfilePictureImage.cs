/*
 * Stores a profile picture's bytes in the UserProfilePicture row for its PatientId, returning 1
 * after the update, 0 when nothing is to be written and -1 after logging any exception.
 */
using System;
using System.Data.OleDb;
using Newtonsoft.Json;
using MilaBex.Core;
using MilaBex.Core.Entity;
using MilaBex.Data;
using MilaBex.Core.Utility;

namespace MilaBex.Data
{
  public partial class UserRepository
  {
       public int UpdateImageDataAsBinary(UserProfilePicture UserProfilePic)
       {
           try
           {
               // Empty or null data without IsDeleted skips the database.
               if ((UserProfilePic.ImageData != null &&
                        UserProfilePic.ImageData.Length > 0) || UserProfilePic.IsDeleted)
               {
                   OleDbConnection conn = null;
                   OleDbCommand myCommand = null;
                   var picParam = new OleDbParameter();
                   conn = new OleDbConnection(ConnectionClass.strConnectionString);
                   try
                   {
                       conn.Open();

                       myCommand = new OleDbCommand("Update UserProfilePicture set [ImageData]=@file where PatientId =@PatientId", conn);
                       // OleDb binds parameters by position, so @file must be added before
                       // @PatientId.
                       picParam = myCommand.Parameters.Add("@file", OleDbType.Binary);

                       // A deletion with null data writes an empty byte array.
                       picParam.Value = UserProfilePic.ImageData != null ? UserProfilePic.ImageData : new byte[0];
                       myCommand.Parameters.AddWithValue("@PatientId", UserProfilePic.PatientId);
                       myCommand.ExecuteNonQuery();
                   }
                   finally
                   {
                       // The connection is closed on success and on failure alike.
                       conn.Close();
                   }
                   // Affected rows are not checked, so 1 comes back even when no row matched.
                   return 1;
               }
               else
               {
                   return 0;
               }
           }
           catch (Exception ex)
           {
               HelperMethods.ApplicationErrorLog(GeneralDeclaration.applicationErrorLogFileName, ex);
               // Errors from opening or executing also land here, after the connection is closed.
               return -1;
           }
       }
  }
}
