/*
 * User keyed by login. It keeps an optional local password as hash, algorithm and salt, all
 * produced by PasswordTools. The OneEs constructor sets only Login, from the item's Name. CopyFrom
 * refreshes FullName and CanAppendBarcode.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class User
    {
        private static Random _saltRandom;

        [Key]
        public String Login { get; set; }
        public String FullName { get; set; }
        public String LocalPasswordHash { get; set; }
        public String LocalPasswordHashAlg { get; set; }
        public String LocalPasswordSalt { get; set; }
        public Boolean Enabled { get; set; }
        public Boolean CanAppendBarcode { get; set; }

        public User()
        {
            
        }

        public User(UserItem oneEsUser)
        {
            this.Login = oneEsUser.Name;
        }

        public override String ToString()
        {
            return String.Format("{0}, {1}", this.Login, this.FullName);
        }

        public void CopyFrom(UserItem oneEsUser)
        {
            this.FullName = oneEsUser.FullName;
            this.CanAppendBarcode = oneEsUser.CanAppendBarcode;
        }

        public Boolean IsPasswordSet
        {
            // All three parts must be non-empty. A partly filled record counts as having no
            // password.
            get { return !String.IsNullOrEmpty(this.LocalPasswordHash) && !String.IsNullOrEmpty(this.LocalPasswordHashAlg) && !String.IsNullOrEmpty(this.LocalPasswordSalt);}
        }

        public Boolean ValidatePassword(String password)
        {
            // A user without a complete local password never validates, whatever is entered.
            if (!this.IsPasswordSet)
                return false;

            // The candidate is hashed with the stored algorithm and salt, and the result is
            // compared with the stored hash ignoring letter case.
            return String.Equals(
                PasswordTools.GetPasswordHash(password, this.LocalPasswordHashAlg, this.LocalPasswordSalt),
                this.LocalPasswordHash, StringComparison.CurrentCultureIgnoreCase);
        }

        internal void SetPassword(String password)
        {
            String salt;
            String alg;

            // A new algorithm and salt are obtained with every call, and all three fields are
            // overwritten together so they stay consistent.
            this.LocalPasswordHash = PasswordTools.GetPasswordHash(password, out alg, out salt);
            this.LocalPasswordHashAlg = alg;
            this.LocalPasswordSalt = salt;
        }
    }
}
