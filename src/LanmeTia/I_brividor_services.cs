namespace LanmeTia
{
    /// <summary>
    /// Android Device types
    /// </summary>
    public enum AndroidType
    {
    	/// <summary>
    	/// Android store families.
    	/// </summary>
    	Google,
    	Kindle
    }

    /// <summary>
    /// Gets the device.
    /// </summary>
    public enum DeviceType
    {
    	/// <summary>
    	/// Device form factors.
    	/// </summary>
    	Phone,
    	Tablet,
    	Laptop,
    	Desktop,
    	Watch,
    	Glass
    }

    /// <summary>
    /// iPhone Device types.
    /// </summary>
    public enum iPhoneType
    {
    	/// <summary>
    	/// iOS models known to this code.
    	/// </summary>
    	iPad,
    	iPad2,
    	iPad3,
    	iPhone4,
    	iPhone4s,
    	iPhone5
    }
}
