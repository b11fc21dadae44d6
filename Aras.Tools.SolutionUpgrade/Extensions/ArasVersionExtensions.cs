namespace Aras.Tools.SolutionUpgrade.Extensions
{
    internal static class ArasVersionExtensions
    {
        /// <summary>
        ///     Some Aras version before 14 update 22 doesn't support null values in attributes.
        ///     So this method is a helper to check whether we should convert nulls to empty strings before upload
        ///     or we can keep them as is.
        /// </summary>
        public static bool NeedToHandleNullPropertyValues(this ArasVersion arasVersion)
        {
            if (arasVersion.Major > _version.Major)
            {
                return false;
            }

            if (arasVersion.Major == _version.Major
                && arasVersion.Minor >= _version.Minor
                && arasVersion.Minor > 0)
            {
                return false;
            }

            if (arasVersion.Major == _version.Major
                && arasVersion.Minor >= _version.Minor
                && arasVersion.ServicePack >= _version.ServicePack)
            {
                return false;
            }

            return true;
        }

        private static readonly ArasVersion _version = new ArasVersion(14, 0, 22, 39629, 0);
    }
}
