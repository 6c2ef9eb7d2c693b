/*
 * Splits a string of fixed-width 39-character network records into NetworksData objects, each read
 * by ConvertToObject into a number, a name, two one-character flags and a filler. Records whose
 * first five characters do not parse as an integer are dropped, and any failure comes back as an
 * Exception with the inner message appended.
 */
using System;
using System.Collections.Generic;
using InteropTools;

namespace OnlinePayment.Pbm
{
    public class NetworksData
    {
        public NetworksData() { }
        public NetworksData(string data)
        {

            // Input shorter than one full 39-character record is rejected here, before any
            // parsing.
            if (string.IsNullOrEmpty(data) || data.Length < 39)
                throw new ArgumentException("Dados recebidos para processar os dados da rede estão em um formato inválido.", data);
            ParseNetworkData(data);
        }

        public IList<NetworksData> ParseNetworkData(string networksData)
        {
            //  resultado para retorno
            IList<NetworksData> result = new List<NetworksData>();

            try
            {
                //  pegar dados de cada rede
                foreach (var dataNetwork in networksData.Split(39))
                {
                    // checar se o dado está no modelo(size/length) especificado pelo aplicativo.
                    if (dataNetwork.Length == 39)
                    {
                        var network = new NetworksData();
                        network.ConvertToObject(dataNetwork);

                        // ConvertToObject leaves Number null when the first five characters do not
                        // parse, so this check drops such records.
                        if (network != null && !String.IsNullOrEmpty(network.Number))
                        {
                            result.Add(network);
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                // The rethrown Exception carries only the inner exception's message text.
                throw new Exception("Erro ao processar os dados das redes. " + e.Message);
            }
        }


        private void ConvertToObject(string data)
        {
            try
            {
                int number;

                if (int.TryParse(data.Substring(0, 5), out number))
                {
                    // int.TryParse accepts surrounding spaces, so "  012" is parsed as 12 and
                    // re-padded to "00012".
                    Number = number.ToString().PadLeft(5, '0');
                    // Record layout: 0-4 number, 5-24 name (20 chars, kept untrimmed), 25
                    // collecting-card flag, 26 collects-authorization flag, 27-38 filler.
                    Name = data.Substring(5, 20);
                    CollectingCard = data.Substring(25, 1);
                    CollectsAuthorization = data.Substring(26, 1);
                    Filler = data.Substring(27, 12);
                }

            }
            catch
            {
                throw new Exception("Erro ao processar os dados ");
            }
        }

        public string Number { get; set; }
        public string Name { get; set; }
        public string CollectingCard { get; set; }
        public string CollectsAuthorization { get; set; }
        public string Filler { get; set; }
    }
}
