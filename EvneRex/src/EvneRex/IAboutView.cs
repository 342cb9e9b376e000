/*
 * Two parameterless void callbacks that an implementing class must provide.
 */
namespace EvneRex
{
    public interface IAboutView
    {
        void OnPrivacyPolicyClicked();

        void OnTermsOfUsageClicked();

    }
}
