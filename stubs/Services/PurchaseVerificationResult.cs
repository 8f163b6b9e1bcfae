// Stand-in for the receipt verification service's answers behind PurchaseVerificationResult.
public enum PurchaseVerificationResult { Real, Fake, Unknown }
