namespace Facebook.Unity
{
    /// <summary>
    /// Predefined constants for logging app events.
    /// http://developers.facebook.com/docs/reference/ios/current/group/FBAppEvents/
    /// http://developers.facebook.com/docs/reference/android/current/class/AppEventsConstants/
    /// </summary>
    public static class AppEventParameterName
    {
        /// <summary>
        /// Parameter key used to specify the ID of a specific content item
        /// </summary>
        public const string ContentID = "fb_content_id";

        /// <summary>
        /// Parameter key used to specify the type of content being logged
        /// </summary>
        public const string ContentType = "fb_content_type";

        /// <summary>
        /// Parameter key used to specify currency used with logged event
        /// </summary>
        public const string Currency = "fb_currency";

        /// <summary>
        /// Parameter key used to specify a description appearing in an event
        /// </summary>
        public const string Description = "fb_description";

        /// <summary>
        /// Parameter key used to specify the level achieved
        /// </summary>
        public const string Level = "fb_level";

        /// <summary>
        /// Parameter key used to specify the maximum rating available for the fb_rating event
        /// </summary>
        public const string MaxRatingValue = "fb_max_rating_value";

        /// <summary>
        /// Parameter key used to specify the number of items when checking out
        /// </summary>
        public const string NumItems = "fb_num_items";

        /// <summary>
        /// Parameter key used to indicate if payment info is available for the fb_initiated_checkout event. Yes
        /// is represented by "1" and no by "0".
        /// </summary>
        public const string PaymentInfoAvailable = "fb_payment_info_available";

        /// <summary>
        /// Parameter key used to specify method user has used to register for the app, e.g., "Facebook", "email",
        /// "Twitter", etc
        /// </summary>
        public const string RegistrationMethod = "fb_registration_method";

        /// <summary>
        /// Parameter key used to specify the string provided by the user for a search operation
        /// </summary>
        public const string SearchString = "fb_search_string";

        /// <summary>
        /// Parameter key used to specify whether the activity being measured succeeded or not
        /// </summary>
        public const string Success = "fb_success";
    }
}
