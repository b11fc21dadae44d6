/*
 * Holds the five parts of a version number and builds one display string from them, using a
 * service-pack layout for major versions below 14 and a four-part dotted layout from 14 on.
 */
using Aras.Tools.SolutionUpgrade.Extensions;

namespace Aras.Tools.SolutionUpgrade
{
	public sealed class ArasVersion
	{
		
		public int Major { get; private set; }
		public int Minor { get; private set; }
		public int ServicePack { get; private set; }
		public int Build { get; }
		public int ServiceUpdate { get; }

		public ArasVersion(int major, int minor, int servicePack, int build, int serviceUpdate)
		{
			Major = major;
			Minor = minor;
			ServicePack = servicePack;
			Build = build;
			ServiceUpdate = serviceUpdate;
		}

		public string InnovatorVersionFullString
		{
			get
			{
				// Below 14 ServiceUpdate is left out; from 14 on ServicePack is left out and
				// ServiceUpdate takes the third place.
				if (Major < 14)
				{
					return "{0}.{1} SP{2} Build {3}".FormatWithArgs(Major, Minor, ServicePack, Build);
				}
				else
				{
					return "{0}.{1}.{2}.{3}".FormatWithArgs(Major, Minor, ServiceUpdate, Build);
				}
			}
		}
	}
}
