#region Using Statements
#endregion
/// <summary>
/// Basic data storage class. This is the data actually saved
/// to the storage device.
/// </summary>
public class SaveGameData
{   
    
    /// <summary>
    /// The current level of the player.
    /// </summary>
    public int level;

    /// <summary>
    /// Default constructor.  
    /// </summary>
    public SaveGameData()
    {
    }
    
    /// <summary>
    /// Constructor, used to initialize a new SaveGameData.
    /// </summary>
    /// <param name="level"></param>
    public SaveGameData(int level)
    {
        // Level 0 is the value used elsewhere for a fresh or unreadable save.
        this.level = level;
    }
}
