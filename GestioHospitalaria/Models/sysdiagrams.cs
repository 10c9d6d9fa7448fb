/*
 * Row shape for stored diagrams: a name, two int ids, an optional version and the definition as a
 * byte array.
 */
namespace GestioHospitalaria.Models
{
    using System;
    
    public class sysdiagrams
    {
        public string name { get; set; }
        public int principal_id { get; set; }
        public int diagram_id { get; set; }
        public Nullable<int> version { get; set; }
        public byte[] definition { get; set; }
    }
}
