public class WbKDTree { } // TEMPORARY placeholder
