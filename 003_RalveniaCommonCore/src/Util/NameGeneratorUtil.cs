using System;

namespace Ralvenia.Common.Core.Util
{
    public static class NameGeneratorUtil
    {
        /// <summary>
        /// The first free name of the form baseName + separator + number + extension, counting
        /// from 1 ("Macro_1.tcs", "Macro_2.tcs", ...); exists tells whether a name is taken. With
        /// tryPlainName set, baseName + extension is offered first when it is free.
        /// </summary>
        public static string Generate(string baseName, string separator, string extension, Func<string, bool> exists, bool tryPlainName)
        {
            if (tryPlainName && !exists(baseName + extension))
            {
                return baseName + extension;
            }

            for (int number = 1; ; number++)
            {
                string name = baseName + separator + StringUtils.ToString(number) + extension;
                if (!exists(name))
                {
                    return name;
                }
            }
        }
    }
}
