# Prints the account that the service Service on the computer Computer logs on as.
param(
    [string]$Service,
    [string]$Computer
)

$win32Service = Get-WmiObject -Class Win32_Service -ComputerName $Computer -Filter "Name='$Service'" -ErrorAction SilentlyContinue
if ($null -ne $win32Service) {
    $win32Service.StartName
}
