/*
 * Kinds of provider in the Companies registry. CompanyInfo.OpenLabel picks the open-button text
 * from the kind: mailboxes, web services, and the catch-all.
 */
namespace Vault
{
    public enum CompanyKind { Mail, Service, Other }
}
