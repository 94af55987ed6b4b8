/*
 * Declares an empty License type with no members.
 */
namespace Models
{
    public class License
    {
    }
}
