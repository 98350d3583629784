namespace a
{
    using System;
    using System.ComponentModel;

    internal class LicenseKeyAttribute : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            throw new LicenseException(type);
        }
    }
}
