/*
 * Imitates the printer backend by keeping the printer selection as one converted string in memory
 * and using delays to stand for slow external calls. GetData builds a fixed list of four printers
 * on first use and caches the converted string. Remap, RemapUpdated and SetData each replace that
 * cache with a copy in which printers whose selected and existing flags differ are mostly brought
 * into line. A selection change therefore usually appears applied after one call. Every conversion
 * goes through a PrinterAdapter built with XmlSspsEntityFilter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;
using JalveTec.Infrastructure.Commands;
using JalveTec.Model;

namespace JalveTec.Backend.Mock
{
    [ExcludeFromCodeCoverage]
    public class MockPrinterBackend : IPrinterBackend
    {
        /// <summary>
        /// Cached converted selection; null until GetData or SetData first assigns it, after which
        /// later calls read or replace it.
        /// </summary>
        private string data;
        public async Task<string> GetData()
        {
            // The ten-second delay runs on every call, even when the cached string is returned.
            await Task.Delay(10000);
            // A whitespace-only cache counts as empty, so the fixed list is converted and cached
            // again.
            if (!string.IsNullOrWhiteSpace(this.data))
            {
                return this.data;
            }
            // In the list built here, the first printer has three group entries and the second has
            // one. Both of those have equal selected and existing flags. The third printer is
            // selected but not existing, and the fourth exists but is not selected, so only these
            // two are candidates in PerformPermutations.
            PrinterAdapter adapter = new PrinterAdapter(new XmlSspsEntityFilter());
            this.data = adapter.Convert(new System.Collections.Generic.List<PrinterModel>()
            {
                new PrinterModel()
                {
                    IsDefault = false,
                    Profile = 0U,
                    TargetPrinterName = "test2",
                    EntryMode = EntryMode.MapCur,
                    SessionPrinterName = "test2",
                    IsColor = true,
                    IsDuplex = true,
                    Group = "origGroup",
                    IsSelected = false,
                    IsExisting = false,
                    GroupList = new System.Collections.Generic.List<GroupItem>()
                    {
                        new GroupItem()
                        {
                            Group = "test",
                            IsColor = true,
                            IsDuplex = true,
                            Comment = "Comment1",
                            Location = "loc1",
                        },
                        new GroupItem()
                        {
                            Group = "origGroup",
                            IsColor = false,
                            IsDuplex = false,
                            Comment = "Comment2",
                            Location = "loc2",
                        },
                                                new GroupItem()
                        {
                            Group = "fourth",
                            IsColor = false,
                            IsDuplex = false,
                            Comment = "Comment2",
                            Location = "loc2",
                        }
                    }
                },
                                new PrinterModel()
                {
                    IsDefault = false,
                    Profile = 0U,
                    TargetPrinterName = "third",
                    EntryMode = EntryMode.MapNew,
                    SessionPrinterName = "third",
                    IsColor = true,
                    IsDuplex = true,
                    Group = "test",
                    IsSelected = false,
                    IsExisting = false,
                    GroupList = new System.Collections.Generic.List<GroupItem>()
                    {

                        new GroupItem()
                        {
                            Group = "origGroup",
                            IsColor = false,
                            IsDuplex = false,
                            Comment = "Comment2",
                            Location = "loc2",
                        }
                    }
                },
                                                new PrinterModel()
                {
                    IsDefault = false,
                    Profile = 0U,
                    TargetPrinterName = "test",
                    EntryMode = EntryMode.MapNew,
                    SessionPrinterName = "test",
                    IsColor = true,
                    IsDuplex = true,
                    IsSelected = true,
                    IsExisting = false,
                },
                                new PrinterModel()
                {
                    IsDefault = false,
                    Profile = 0U,
                    TargetPrinterName = "testLoc",
                    EntryMode = EntryMode.LocCur,
                    SessionPrinterName = "test",
                    IsColor = true,
                    IsDuplex = true,
                    IsSelected = false,
                    IsExisting = true,
                }
            });
            return this.data;
        }

        private string[] names = new string[] {
            "Johansson", "Andersson", "Karlsson", "Nilsson", "Eriksson", "Larsson", "Olsson",
"Persson", "Svensson", "Gustafsson", "Pettersson", "Jonsson", "Jansson", "Hansson", "Bengtsson",
"Jönsson", "Petersson", "Carlsson", "Magnusson", "Lindberg", "Gustavsson", "Olofsson", "Lindström",
"Lindgren", "Axelsson", "Jakobsson", "Lundberg", "Bergström", "Lundgren", "Berg", "Berglund", "Fredriksson",
"Mattsson", "Sandberg", "Henriksson", "Sjöberg", "Forsberg", "Håkansson", "Lindqvist", "Danielsson",
"Engström", "Lind", "Lundin", "Eklund", "Gunnarsson", "Fransson", "Samuelsson", "Johnsson", "Holm",
"Bergman", "Holmberg", "Nyström", "Lundqvist", "Arvidsson", "Isaksson", "Mårtensson", "Björk", "Nyberg",
"Söderberg", "Nordström", "Lundström", "Wallin", "Eliasson", "Björklund", "Berggren", "Hermansson", "Ström",
"Sandström", "Nordin", "Åberg", "Holmgren", "Ekström", "Sundberg", "Hedlund", "Sjögren", "Månsson", "Martinsson",
"Dahlberg", "Öberg", "Abrahamsson", "Jonasson", "Strömberg", "Andreasson", "Hellström", "Åkesson",
"Blom", "Norberg", "Blomqvist", "Sundström", "Göransson", "Åström", "Ek", "Söderström", "Ivarsson", "Löfgren",
"Lindholm", "Nyman", "Bergqvist", "Lund", "Falk"};
        private readonly Random rdm = new Random();
        public async Task Remap()
        {
            await Task.Delay(3000);
            // When nothing is cached yet, GetData fills the cache first, adding its own ten
            // seconds to the three above.
            if (string.IsNullOrWhiteSpace(this.data))
            {
                await this.GetData();
            }
            // For example, a cached "test" printer that is selected but not existing gets
            // IsExisting set to true unless its random draw falls below 0.1.
            this.data = MockPrinterBackend.PerformPermutations(this.data);
        }

        public async Task RemapUpdated()
        {
            // Delegates to Remap, so both remap modes act the same here.
            await Remap();
        }

        public async Task SetData(string printerItems)
        {
            await Task.Delay(2000);
            // The given string is not stored as is; it is parsed, adjusted and converted back
            // before it replaces the cache.
            this.data = MockPrinterBackend.PerformPermutations(printerItems);
        }

        /// <summary>
        /// Round-trips the string through the adapter. It parses the string into printers, copies
        /// IsSelected into IsExisting for each printer where the two differ (with a nine-in-ten
        /// chance each), and converts the list back to a string.
        /// </summary>
        private static string PerformPermutations(string input)
        {
            PrinterAdapter adapter = new PrinterAdapter(new XmlSspsEntityFilter());
            var printers = adapter.Convert(input);
            var random = new Random();
            // Both Where clauses are evaluated lazily during the loop, so one random draw is made
            // per printer whose flags differ and none for the others. NextDouble() >= 0.1 holds
            // for about nine draws in ten.
            foreach (var item in printers.Where(p => !(p.IsSelected == p.IsExisting)).Where(item => random.NextDouble() >= 0.1))
            {
                item.IsExisting = item.IsSelected;
            }
            return adapter.Convert(printers);
        }
    }


}
