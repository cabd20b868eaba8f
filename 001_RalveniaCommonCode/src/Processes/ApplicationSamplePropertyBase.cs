/*
 * Base for property groups whose name setters call UpdateName. UpdateName rejects text that the
 * GPL name service marks invalid, and otherwise stores the parsed name through UpdateValue.
 */
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using System.Runtime.CompilerServices;

namespace Ralvenia.Common.Code.Processes
{
    public abstract class ApplicationSamplePropertyBase : NotifierBase
    {
        private readonly IGplNameService gplNameService;

        public ApplicationSamplePropertyBase(IGplNameService gplNameService)
        {
            this.gplNameService = gplNameService;
        }

        protected bool UpdateName(string value, ref string field, [CallerMemberName] string propertyName = "")
        {
            if (gplNameService.AnyInvalidCharacters(value))
            {
                // On rejection the field keeps its value. The notification is still raised so that
                // bound views read the old value back, and false is returned.
                OnPropertyChanged(propertyName);
                return false;
            }

            var name = gplNameService.ParseName(value);
            return UpdateValue(name, ref field, propertyName);
        }
    }
}
