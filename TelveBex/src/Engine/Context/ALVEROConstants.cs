/*
 * Supplies a fixed table of GUID strings that identify shape kinds, such as connectors, quality,
 * rendezvous, sampling and standard shapes with their beginning, end and combined variants. The
 * values live in protected static fields and are exposed through read-only static properties, so
 * callers can compare shape identifiers without holding an instance. The fields are filled only
 * when the overriding Initialize method runs on an instance, so the properties return null until
 * that has happened at least once. Each run writes the same literals, so running it again leaves
 * the table unchanged.
 */
namespace TelveBex.Engine.Context
{
    /// <summary>
    /// Extends Constants by overriding its Initialize hook; the two connector fields it sets are
    /// inherited from the base rather than declared here.
    /// </summary>
    public class ALVEROConstants:Constants
    {
        /// <summary>
        /// Backing fields are protected so a further subclass can override Initialize and assign
        /// different identifiers; being static, one assignment is seen through every instance and
        /// every static getter.
        /// </summary>
        protected static string _QUALITY_ID;
        protected static string _QUALITY_EMAIL_ID;
        protected static string _QUALITY_KE_ID;
        protected static string _QUALITY_EN_CORR_ID;        
        protected static string _RENDEZVOUS_ID;
        protected static string _RENDEZVOUS_BEGINING_ID;
        protected static string _SAMPLING_ID;
        protected static string _STANDARD_ID;
        protected static string _STANDARD_BEGINING_ID;
        protected static string _STANDARD_BEGINING_AND_END_ID;
        protected static string _STANDARD_END_ID;
        protected static string _STANDARD_EMAIL_ID;
        protected static string _STANDARD_EMAIL_BEGINING_ID;
        protected static string _STANDARD_EMAIL_BEGINING_AND_END_ID;
        protected static string _STANDARD_EMAIL_END_ID;
        protected static string _STANDARD_KE_ID;
        protected static string _STANDARD_KE_BEGINING_ID;
        protected static string _STANDARD_KE_BEGINING_AND_END_ID;
        protected static string _STANDARD_KE_END_ID;
        protected static string _STANDARD_ENCOR_ID;
        protected static string _STANDARD_ENCOR_BEGINING_ID;
        protected static string _STANDARD_ENCOR_BEGINING_AND_END_ID;
        protected static string _STANDARD_ENCOR_END_ID;

        /// <summary>
        /// Each getter returns its field as is, with no lazy setup, so reading one before
        /// Initialize has run yields null.
        /// </summary>
        public static string QUALITY_ID
        {
            get { return _QUALITY_ID; }
        }
        public static string QUALITY_EMAIL_ID
        {
            get { return _QUALITY_EMAIL_ID; }
        }
        public static string QUALITY_KE_ID
        {
            get { return _QUALITY_KE_ID; }
        }
        public static string QUALITY_EN_CORR_ID
        {
            get { return _QUALITY_EN_CORR_ID; }
        }
        public static string RENDEZVOUS_ID
        {
            get { return _RENDEZVOUS_ID; }
        }
        public static string RENDEZVOUS_BEGINING_ID
        {
            get { return _RENDEZVOUS_BEGINING_ID; }
        }
        public static string SAMPLING_ID
        {
            get { return _SAMPLING_ID; }
        }
        public static string STANDARD_ID
        {
            get { return _STANDARD_ID; }
        }
        public static string STANDARD_BEGINING_ID
        {
            get { return _STANDARD_BEGINING_ID; }
        }
        public static string STANDARD_BEGINING_AND_END_ID
        {
            get { return _STANDARD_BEGINING_AND_END_ID; }
        }
        public static string STANDARD_END_ID
        {
            get { return _STANDARD_END_ID; }
        }
        public static string STANDARD_EMAIL_ID
        {
            get { return _STANDARD_EMAIL_ID; }
        }
        public static string STANDARD_EMAIL_BEGINING_ID
        {
            get { return _STANDARD_EMAIL_BEGINING_ID; }
        }
        public static string STANDARD_EMAIL_BEGINING_AND_END_ID
        {
            get { return _STANDARD_EMAIL_BEGINING_AND_END_ID; }
        }
        public static string STANDARD_EMAIL_END_ID
        {
            get { return _STANDARD_EMAIL_END_ID; }
        }
        public static string STANDARD_KE_ID
        {
            get { return _STANDARD_KE_ID; }
        }
        public static string STANDARD_KE_BEGINING_ID
        {
            get { return _STANDARD_KE_BEGINING_ID; }
        }
        public static string STANDARD_KE_BEGINING_AND_END_ID
        {
            get { return _STANDARD_KE_BEGINING_AND_END_ID; }
        }
        public static string STANDARD_KE_END_ID
        {
            get { return _STANDARD_KE_END_ID; }
        }
        public static string STANDARD_ENCOR_ID
        {
            get { return _STANDARD_ENCOR_ID; }
        }
        public static string STANDARD_ENCOR_BEGINING_ID
        {
            get { return _STANDARD_ENCOR_BEGINING_ID; }
        }
        public static string STANDARD_ENCOR_BEGINING_AND_END_ID
        {
            get { return _STANDARD_ENCOR_BEGINING_AND_END_ID; }
        }
        public static string STANDARD_ENCOR_END_ID
        {
            get { return _STANDARD_ENCOR_END_ID; }
        }

        /// <summary>
        /// The constructor does no work of its own and sets none of the identifiers.
        /// </summary>
        public ALVEROConstants()
        { }

        /// <summary>
        /// Assigns every field declared in this class plus the two inherited connector fields;
        /// adding a new shape kind needs its field, a getter and an assignment here, or its getter
        /// stays null.
        /// </summary>
        protected override void Initialize()
        {
            // shape id's
            _OFF_PAGE_CONNECTOR_ID = "7a300061-1546-4906-9621-35c3a59fc980";
            // Both connector identifiers belong to the base class, so this override supplies their
            // values alongside the shape identifiers below.
            _CONNECTOR_ID = "08067697-47fc-47c8-b76b-348ca8074959";
            // Quality shapes have a plain identifier plus email, KE and EN_CORR variants, with no
            // beginning or end forms.
            _QUALITY_ID="eba237d0-6a48-46cc-8aed-d39fd47a4414";
            _QUALITY_EMAIL_ID = "d543fba2-9d7b-4ca5-98d3-0ccd291916c8";
            _QUALITY_KE_ID = "cfab8659-6b4b-4dfb-9715-db746f5a1f9d";
		    _QUALITY_EN_CORR_ID="a0e350b8-2c1f-4d55-b820-7f6e3dcebc56";
            // Rendezvous has only a plain and a beginning variant, unlike the standard families
            // further down.
            _RENDEZVOUS_ID="d49a984e-9541-4156-8507-b1babe30f562";
            _RENDEZVOUS_BEGINING_ID="57339871-51c0-491e-8061-79a84dd658e6";
            _SAMPLING_ID="4e6f773b-e0f6-4755-8088-0556905d41c9";
            _STANDARD_ID="4e6f773a-e0f5-4755-8088-0556905d41c9";
            // The standard family, and the email, KE and ENCOR families after it, each follow one
            // pattern: a plain identifier and separate beginning, beginning-and-end and end
            // identifiers, giving four distinct strings per family.
            _STANDARD_BEGINING_ID="902c0102-2cd4-4d88-a5c6-b516514dc36d";
            _STANDARD_BEGINING_AND_END_ID="b99d3afe-7948-474f-9b11-0e48022ec8fa";
            _STANDARD_END_ID="6c20aa3d-da14-4f03-8fcd-0865368e810d";
            _STANDARD_EMAIL_ID="e74f8993-6e53-430e-a8b4-782d627a7c45";
            _STANDARD_EMAIL_BEGINING_ID="10edff11-2efd-4c1e-abda-d2a1c5409298";
            _STANDARD_EMAIL_BEGINING_AND_END_ID="4412fede-0b55-46ad-97cb-c52a1c00bec5";
            _STANDARD_EMAIL_END_ID="a0714107-d624-4774-b11a-fcf658ff9cd1";
            _STANDARD_KE_ID="fd27bb70-530e-41b4-b5e3-060417f1fe72";
            _STANDARD_KE_BEGINING_ID="f70d616b-c6a5-44e5-8a74-a1ea48913f9e";
            _STANDARD_KE_BEGINING_AND_END_ID="2a92f29f-3eab-452b-bec9-bf988894b7fc";
            _STANDARD_KE_END_ID="bc92de5e-7420-4d0b-bb4d-b3744e95d6bb";
            _STANDARD_ENCOR_ID="e3cf4e85-adfa-4375-b496-9d95017e37c5";
            _STANDARD_ENCOR_BEGINING_ID="d2b1fdc7-3b6d-4dd0-b67c-25ff28817fb9";
            _STANDARD_ENCOR_BEGINING_AND_END_ID="ecc15159-6b6e-4375-8f2e-bb9e5d336b92";
            // This is the last assignment; any field added above without a matching line here
            // keeps its default of null.
            _STANDARD_ENCOR_END_ID="c236b268-5015-44a2-8216-7e4a3bc348e9";
        }
    }
}
