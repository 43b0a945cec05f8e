public class WbTrailer : WbVehicle { } // TEMPORARY placeholder
