/*
 * Three validity states of a licence period: valid, before period, expired.
 */
namespace Belnedex.LicenseObjects {
    public enum ValidExpiresStatus {
        有効,
        期限前,
        期限切れ
    }
}
