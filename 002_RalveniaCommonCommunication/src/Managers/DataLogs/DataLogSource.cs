/*
 * Names the two data log sources, File (0) and Memory (1).
 */
using System;

namespace Ralvenia.Common.Communication.Managers.DataLogs
{
    public enum DataLogSource
    {
        File, Memory
    }
}
