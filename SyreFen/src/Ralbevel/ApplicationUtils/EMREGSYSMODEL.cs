namespace Ralbevel.ApplicationUtils
{
    /// <summary>
    /// The registration system an application uses.
    /// </summary>
    public enum EMREGSYSMODEL
    {
        EMRegSysModelUnkown,
        EMRegSysModelVersion4
    }
}
