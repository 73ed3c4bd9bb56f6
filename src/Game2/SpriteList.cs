#region Using Statements

using System;
using System.Collections.Generic;

using System.Collections;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

#endregion

namespace Game2
{
    /// <summary>
    /// This is the object that will actually represent the data that 
    /// is written to the file.  I don't want too many public members, as the 
    /// actual in-game list should be an ArrayList instead of a normal array.  
    /// The property Sprites do all of the conversion for us, but it doesn't 
    /// look like you can assign a [Xml]ArrayAttribute to get/set functions.  
    /// That would make things much easier.  
    /// </summary>
    [XmlRoot("Level")]
    public class SpriteList
    {
        #region Private Variables

        /// <summary>
        /// ArrayList store; XML goes through the Sprites array property.
        /// </summary>
        private ArrayList spriteList;

        #endregion

        #region Accessors

        /// <summary>
        /// Each SpriteData is serialized as a repeated &lt;Sprite&gt; element under &lt;Level&gt;.
        /// </summary>
        [XmlElement("Sprite")]
        public SpriteData[] Sprites
        {
            set
            {
                // Null is ignored and the current list is kept.
                if (value == null)
                {
                    return;
                }
                spriteList.Clear();
                foreach (SpriteData sprite in value)
                {
                   
                    spriteList.Add(sprite);
                }
            }
            get
            {
                // Returns a new array each time, so edits to the array do not change the list.
                SpriteData[] sprites = new SpriteData[spriteList.Count];
                spriteList.CopyTo(sprites);
                return sprites;
            }

        }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the empty sprite list.
        /// </summary>
        /// 
        public SpriteList()
        {
            spriteList = new ArrayList();
        }
        #endregion

        #region Utitlity methods

        /// <summary>
        /// Clears and releases the sprite list
        /// </summary>
        public void Dispose()
        {
            spriteList.Clear();
            // After Dispose the list is null and any further use of this object throws.
            spriteList = null;
        }

        /// <summary>
        /// Place onto the stack the positon of the supplied sprite
        /// </summary>
        /// <param name="sprite">SpriteData object that is to be added 
        /// to the collection.</param>
        /// <returns>int representing the sprite's position int he 
        /// collection</returns>
        public int AddSprite(SpriteData sprite)
        {
            // Returns the index of the new sprite in the list.
            return spriteList.Add(sprite);
        }

        public void removeSprite(int pos)
        {
            spriteList.RemoveAt(pos);
        }

        #endregion
    }
}
