/*
 * Named string constants for domain keys such as site, CDN, user art, API and member root URLs,
 * each holding its lowercase snake_case key text.
 */
namespace CYDAVIK.ApiServices.V1.Core
{
    public static class DomainKey
    {
        public const string SiteRootUrl = "site_root_url";
        public const string CdnRootUrl = "cdn_root_url";
        public const string RealCdnRootUrl = "real_cdn_root_url";

        public const string CdnContentRootUrl = "cdn_content_root_url";
        public const string UserArtRootUrl = "userart_root_url";
        public const string ApiRootUrl = "api_root_url";
        public const string MemberRootUrl = "member_root_url";
    }
}
