using Xunit;

// ChessBoard, the settings and the phone's queue are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
