/*
 * Views of the sidebar: every entry, one provider, entries with a key file, or favourites.
 */
namespace Vault
{
    public enum FilterKind { All, Company, Keys, Favorites }
}
