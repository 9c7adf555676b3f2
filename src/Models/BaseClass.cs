/*
 * Shared id, name and display name that the master record classes inherit.
 */
using System.ComponentModel.DataAnnotations;

namespace SeltaVel.Models
{
    public class BaseClass
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

    }
}
