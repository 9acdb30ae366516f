/*
 * Classifies an X509 certificate by the policy object identifiers in its extensions and returns a
 * numeric type code. GetPolicyInfo asks IsCertificatePolicyHere for a label, and that method tests
 * two fixed OID lists in turn through HasPolicyOid. HasPolicyOid parses matching extensions with
 * BouncyCastle, gathers every object identifier reachable through nested sequences, and matches
 * each one exactly with IsOIDInList. The class holds no state, so calls need no set order.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace melleLor
{
    class PolicyInfo
    {

        /// <summary>
        /// Maps the label to a code: "PIV" gives 2, "PIVI" gives 1 and "PIVC" gives 0. Any other
        /// label would keep the initial 0.
        /// </summary>
        public int GetPolicyInfo(X509Certificate2 x509cert2)
        {
            int policyType = 0; 
            try
            {

                String x = IsCertificatePolicyHere(x509cert2);
                 
                // The three checks are independent rather than else-if, but only one can match
                // because each label is a distinct string.
                if(x == "PIVC")
                {
                    policyType = 0;
                    Console.WriteLine("No piv policy oids found. Setting to type PIVC. ");
                }
                if (x == "PIV")
                {
                    policyType = 2;
                    Console.WriteLine("we found a policy match. Type PIV. ");
                }               
                if (x == "PIVI")
                {
                    policyType = 1;
                    Console.WriteLine("we found a policy match. Type PIVI. ");
                }
                return policyType;
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a PIVException whose message carries the code prefix,
                // the inner message and the inner exception's full text.
                throw new PIVException("EZPIV236: Error in GetPolicyInfo method. Exception: " + e.Message + e);
            }
        }

        #region CertificatePolicy

        /// <summary>
        /// Returns "PIV", "PIVI" or "PIVC". A certificate that holds identifiers from both lists is
        /// labelled "PIV", because that list is tested first.
        /// </summary>
        protected String IsCertificatePolicyHere(X509Certificate2 certificate)
        {
            //PIV-I OIDS:
             String[] PIVIOids = {
                "2.16.840.1.101.3.2.1.3.18",
                "2.16.840.1.101.3.2.1.3.19",
                "2.16.840.1.101.3.2.1.3.20"};

            String[] FPKIOids = {"2.16.840.1.101.3.2.1.3.1", "2.16.840.1.101.3.2.1.3.2", "2.16.840.1.101.3.2.1.3.3",
                                            "2.16.840.1.101.3.2.1.3.12","2.16.840.1.101.3.2.1.3.14","2.16.840.1.101.3.2.1.3.15",
                                            "2.16.840.1.101.3.2.1.3.37","2.16.840.1.101.3.2.1.3.38",
                                            "2.16.840.1.101.3.2.1.3.4","2.16.840.1.101.3.2.1.3.21", "2.16.840.1.101.3.2.1.3.22",
                                            "2.16.840.1.101.3.2.1.3.23","2.16.840.1.101.3.2.1.3.24","2.16.840.1.101.3.2.1.3.25",
                                            "2.16.840.1.101.3.2.1.3.6", "2.16.840.1.101.3.2.1.3.7", "2.16.840.1.101.3.2.1.3.8",
                                            "2.16.840.1.101.3.2.1.3.36","2.16.840.1.101.3.2.1.3.13","2.16.840.1.101.3.2.1.3.16", 
                                            "2.16.840.1.101.3.2.1.3.17", "2.16.840.1.101.3.2.1.3.39"};
            try
            {
                
                //PIV first -- we want the most specific type

                if (HasPolicyOid(FPKIOids, certificate))
                {
                    return "PIV";
                }

                // Reached only when no identifier from the first list is present.
                if (HasPolicyOid(PIVIOids, certificate))
                {
                    return "PIVI";
                }
                

                // Fallback label when neither list matches, including when HasPolicyOid returned
                // false after a parse error.
                return "PIVC";
                
            }
            catch (Exception e)
            {
                throw new PIVException("EZPIV225: exception in IsCertificatePolicyHere routine. " + e.Message + e);
            }
        }

        /// <summary>
        /// Reads in an ASN1 object structure and there is sequences of octetstrings. We spin through the
        /// sequences, and then the octetstrings. We look for any and all DerObjectIdentifiers and pass those
        /// through for verification. 
        /// If the structure changes it's possible it could stop recognizing the Object identifier, but
        /// it will not fail for further Object Identifiers.
        /// </summary>
        /// <param name="oids"></param>
        /// <param name="certificate"></param>
        /// <returns></returns>
        protected bool HasPolicyOid(String[] oids, X509Certificate2 certificate)
        {          
            try
            {
                foreach(var ext in certificate.Extensions)
                {
                    
                    // Only these two extension types are parsed. All other extensions are skipped
                    // without being read.
                    if (ext.Oid.Value == "2.5.29.32" || ext.Oid.Value == "2.5.29.33")
                    {
                        //
                        // Attempt to parse the policy values
                        //

                        Asn1Object obj = new Asn1InputStream(ext.RawData).ReadObject();

                        // The queue holds sequences still to be visited, and the list collects
                        // every identifier found, giving a breadth-first walk of the structure.
                        Queue<Asn1Sequence> queueUp = new Queue<Asn1Sequence>();
                        List<DerObjectIdentifier> foundObjects = new List<DerObjectIdentifier>();

                        //
                        // First Sequence will be found in top if

                        if(obj is Asn1Sequence) { 
                            // A top-level identifier is taken directly. Any other top-level type
                            // yields no identifiers.
                            queueUp.Enqueue((Asn1Sequence)obj);
                        }
                        else if(obj is DerObjectIdentifier)
                        {
                            foundObjects.Add((DerObjectIdentifier)obj);
                        }

                        while (queueUp.Any())
                        {
                            Asn1Sequence seq = queueUp.Dequeue();
                            // Only identifiers that are direct children of the current sequence
                            // are added. Deeper ones arrive when their own sequence is dequeued.
                            // Example: { {A}, {B, {C}} } yields A, then B, then C.
                            foundObjects.AddRange(seq.OfType<DerObjectIdentifier>());

                            // OfType returns an IEnumerable and not the Collection that was in Asn1Sequence.  
                            
                            var derObjTypeSeq = seq.OfType<Asn1Sequence>();

                            // Nested sequences are enqueued, so every depth is reached. Elements
                            // that are neither identifiers nor sequences are ignored.
                            foreach(Asn1Sequence queueObj in derObjTypeSeq)
                            {
                                queueUp.Enqueue(queueObj);
                            }
                        }

                        // Identifiers are tested in the order they were found, and the first one
                        // in the list ends the search. If none match, the loop moves on to the
                        // next extension.
                        if (foundObjects.Any())
                        {
                            for(int i = 0; i < foundObjects.Count; i++)
                            {
                                if (IsOIDInList(foundObjects[i].Id, oids))
                                {
                                    Console.WriteLine("oid is: {0}", foundObjects[i].Id);
                                    //only need one oid to prove type.
                                    return true;
                                }
                            }

                        }
                        else
                        {
                            Console.WriteLine("Found no OID values in the {0} extension.", ext.Oid.Value);
                        }
                        
                    }               
                    
                }

                return false;
                
            }
            catch (Exception)
            {
                // Any parse or access exception ends the whole search with false, even if a later
                // extension would have matched.
                return false;
            }
            
        }

        /// <summary>
        /// Exact, case-sensitive string match against the supplied list.
        /// </summary>
        protected bool IsOIDInList(String policyOid, String[] oids)
        {
            if (oids.Contains(policyOid)) {
                return true;
            }
            return false; }

        #endregion

    }
}
