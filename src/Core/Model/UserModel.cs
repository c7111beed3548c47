/*
 * A record of user identity, display, organization and role fields; Gender and ISystem are
 * nullable, and record equality compares all ten properties by value.
 */
namespace EvneZa.Core.Model
{
    public record UserModel
    {
        public string UserId { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public string HeadIcon { get; set; }
        public int? Gender { get; set; }
        public string OrganizeId { get; set; }
        public string OrganizeName { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public int? ISystem { get; set; }
    }
}
