/*
 * Names the installation process, and each member carries a Display name; members take the
 * implicit values 0, 1 and 2.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DesktopApp.Install.CA.Common.Enums
{
    [Flags]
    public enum InstallationProcessEnum
    {
        [Display(Name = "Instalace")]
        Installation,
        [Display(Name = "Aktualizace")]
        Update,
        [Display(Name = "Oprava")]
        Repair
    }
}
