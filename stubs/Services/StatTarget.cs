// Stand-in for the analytics service's choice of back-ends behind StatTarget: the only back-end is the log.
public enum StatTarget { All }
