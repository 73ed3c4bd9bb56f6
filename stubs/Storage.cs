// Stand-in for Microsoft.Xna.Framework.Storage (XNA 3.1), which MonoGame does not have: only the
// title location that StorageManager.LoadLevel reads the level files from.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public static class StorageContainer
    {
        /// <summary>
        /// The folder that holds the program and its data.
        /// </summary>
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }
    }
}
